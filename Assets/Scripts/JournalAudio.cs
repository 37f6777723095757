/*
 * Plays its subtitled audio on Start and halts subtitles when disabled.
 */
using UnityEngine;

[AddComponentMenu("")]
public class JournalAudio : MonoBehaviour {
	
	public SubtitledAudio m_audio;
	
	void Start() {
		Subtitles.PlaySubtitle(m_audio);
	}
	
	void OnDisable() {
		Subtitles.HaltSubtitle();
	}
	
}
