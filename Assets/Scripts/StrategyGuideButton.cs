/*
 * Turns a button press into opening, closing or toggling the strategy guide through its static
 * Open property, so opening still passes the paywall check.
 */
using UnityEngine;

[RequireComponent(typeof(Button3D))]
[RequireComponent(typeof(BoxCollider))]
public class StrategyGuideButton : MonoBehaviour {
	public StrategyGuideButtonType		m_buttonType;

	// Event Handlers ------------------------------------------------------
	private void OnButtonPressed() {
		switch(m_buttonType) {
		case StrategyGuideButtonType.Open:
			StrategyGuide.Open = true;
			break;
		case StrategyGuideButtonType.Close:
			StrategyGuide.Open = false;
			break;
		case StrategyGuideButtonType.Toggle:
			Debug.Log("Strat Guide Toggle");
			StrategyGuide.Open = !StrategyGuide.Open;
			break;
		}
	}
}
