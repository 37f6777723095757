/*
 * Each frame sets the attached AudioSource volume to AudioManager.SFXVolume times
 * m_volumeMultiplier, so later volume changes apply.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class RespectGameSFXVolume : MonoBehaviour
{
	private AudioSource m_source = null;
	public float m_volumeMultiplier = 1.0f;

	private void Awake() {
		m_source = audio;
	}
	private void Update() {
		m_source.volume = AudioManager.SFXVolume * m_volumeMultiplier;
	}
}
