/*
 * Triggers a skip through SkipManager when input is released over it.
 */
using UnityEngine;

[AddComponentMenu("GUI/Skip Button (Simple)")]
public class SimpleSkipButton : MonoBehaviour {
	public void OnInputUp() {
		SkipManager.TriggerSkip();
	}
}
