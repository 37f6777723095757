/*
 * Moves the strategy guide back, forward or to a set page when pressed. Each frame it hides a
 * Previous or Next button, and disables its colliders, while no page lies in that direction.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
[RequireComponent(typeof(Button3D))]
public class StrategyGuideNavButton : MonoBehaviour {
	public StrategyGuideNavButtonType	m_buttonType;
	public string						m_jumpToPageName;
	public int							m_jumpToPageNumber = -1;

	/// <summary>
	/// Tracks the last applied state, so the recursive toggle runs only when navigability changes.
	/// </summary>
	private bool						m_buttonEnabled = true;

	// Event Handlers ------------------------------------------------------
	private void OnButtonPressed() {
		switch(m_buttonType) {
		case StrategyGuideNavButtonType.Previous:
			// Stepping below page 0 or past the last page is rejected by the Page setter, or
			// answered with the lockout message in demo mode.
			StrategyGuide.Page -= 1;
			break;
		case StrategyGuideNavButtonType.Next:
			StrategyGuide.Page += 1;
			break;
		case StrategyGuideNavButtonType.Jump:
			// A page number of 0 or more takes priority; the default -1 falls back to the page
			// name.
			if (m_jumpToPageNumber >= 0) {
				StrategyGuide.Page = m_jumpToPageNumber;
			} else if (m_jumpToPageName != string.Empty) {
				StrategyGuide.SetPageByName(m_jumpToPageName);
			}
			break;
		}
	}

	// Internal Helper Functions -------------------------------------------
	protected void Update() {
		switch(m_buttonType) {
		case StrategyGuideNavButtonType.Previous:
			if (!StrategyGuide.NavLeft && m_buttonEnabled) {
				SetRendererAndCollider(gameObject, false);
				m_buttonEnabled = false;
			} else if (StrategyGuide.NavLeft && !m_buttonEnabled) {
				SetRendererAndCollider(gameObject, true);
				m_buttonEnabled = true;
			}
			break;
		case StrategyGuideNavButtonType.Next:
			if (!StrategyGuide.NavRight && m_buttonEnabled) {
				SetRendererAndCollider(gameObject, false);
				m_buttonEnabled = false;
			} else if (StrategyGuide.NavRight && !m_buttonEnabled) {
				SetRendererAndCollider(gameObject, true);
				m_buttonEnabled = true;
			}
			break;
		}
	}

	/// <summary>
	/// Recurses through every descendant, so child graphics and colliders change with the button.
	/// </summary>
	protected void SetRendererAndCollider(GameObject gameObject, bool enabled) {
		if (gameObject.renderer) {
			gameObject.renderer.enabled = enabled;
		}
		if (gameObject.collider) {
			gameObject.collider.enabled = enabled;
		}

		foreach (Transform child in gameObject.transform) {
			SetRendererAndCollider(child.gameObject, enabled);
		}
	}
}
