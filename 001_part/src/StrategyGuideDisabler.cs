using UnityEngine;

public class StrategyGuideDisabler : MonoBehaviour, IOptionListener {
	public OptionBool		m_isCE;

	// External API --------------------------------------------------------
	protected void Start() {
		OptionManager.Subscribe(m_isCE, this);
		OnOptionChange();
	}

	// Helper Functions ----------------------------------------------------
	public void OnOptionChange() {
		// Children are shown only while the option is true, and this runs again on each option
		// change.
		foreach (Transform child in transform) {
			child.gameObject.SetActiveRecursively(m_isCE.Value);
		}
	}

	// Event Handlers ------------------------------------------------------
	private void OnDestory() {
		OptionManager.Unsubscribe(m_isCE, this);
	}

	/// <summary>
	/// Subscription is dropped on level load and disable, and Start does not run again on
	/// re-enable, so after either event the children stop following the option.
	/// </summary>
	private void OnLevelWasLoaded() {
		OptionManager.Unsubscribe(m_isCE, this);
	}

	private void OnDisable() {
		OptionManager.Unsubscribe(m_isCE, this);
	}
}
