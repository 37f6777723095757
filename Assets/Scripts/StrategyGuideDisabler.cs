using UnityEngine;

public class StrategyGuideDisabler : MonoBehaviour, IOptionListener {
	public OptionBool		m_isCE;
	private bool			m_started;

	// External API --------------------------------------------------------
	protected void Start() {
		m_started = true;
		OptionManager.Subscribe(m_isCE, this);
		OnOptionChange();
	}

	protected void OnEnable() {
		if (m_started) {
			Start();
		}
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
	/// Subscription is dropped on level load and disable. A re-enable subscribes again, but after
	/// a level load the children stop following the option.
	/// </summary>
	private void OnLevelWasLoaded() {
		OptionManager.Unsubscribe(m_isCE, this);
	}

	private void OnDisable() {
		OptionManager.Unsubscribe(m_isCE, this);
	}
}
