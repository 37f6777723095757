/*
 * Shows the help button only while a registered puzzle reports help as available, and hides it by
 * shifting it aside instead of deactivating it. Setting RegisteredPuzzle refreshes the position at
 * once, and a level load does too. A press forwards to the puzzle's OnHelpRequest.
 */
using UnityEngine;

/// The button that shows up when a puzzle requests help.
[AddComponentMenu("GUI/Puzzle Help Button")]
public class PuzzleHelp : Button3D
{
	static PuzzleHelp s_instance;
	static Puzzle s_currentPuzzle = null;
	
	Vector3 m_originalPosition;
	
	public static Puzzle RegisteredPuzzle
	{
		get {
			return s_currentPuzzle;
		}
		
		set {
			s_currentPuzzle = value;
			if (s_instance) {
				s_instance.UpdateDisplay();
			}
		}
	}
	
	void OnButtonPressed()
	{
		if (RegisteredPuzzle != null) {
			RegisteredPuzzle.OnHelpRequest();
		}
	}
	
	void UpdateDisplay()
	{
		// Inactive objects keep their last position until a later refresh.
		if (gameObject.active) {
			if (RegisteredPuzzle == null || !RegisteredPuzzle.HelpAvailable) {
				// Hide the button by moving it 500 units aside.
				transform.position = m_originalPosition + Vector3.right * 500.0f;
			} else {
				transform.position = m_originalPosition;
			}
		}
	}
	
	public void OnLevelWasLoaded()
	{
		UpdateDisplay();
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		if (s_instance == null) {
			s_instance = this;
		} else {
			Debug.LogWarning("Multiple instances of PuzzleHelp");
		}
		
		// Captured before the first UpdateDisplay, so the hidden offset and the restore both use
		// this spot.
		m_originalPosition = transform.position;
		
		UpdateDisplay();
	}
}
