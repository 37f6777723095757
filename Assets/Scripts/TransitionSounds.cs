/*
 * One scene instance maps each transition type to its clip array in Awake. The static Play calls
 * pass that array to AudioManager.PlaySFX, which picks one clip and keeps it playing across scene
 * loads. Play with no argument uses the first group's clips.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
public class TransitionSounds : MonoBehaviour {
	protected static TransitionSounds m_instance;

	public TransitionSoundGroup[] m_soundGroups;
	protected Dictionary<TransitionType, AudioClip[]> m_soundsByType;
	
	public static void Play()
    {
		if(m_instance) {
			AudioManager.PlaySFX(m_instance.m_soundGroups[0].m_sfx, true);
		}
	}
	public static void Play(TransitionType t) {
		if (m_instance && m_instance.m_soundsByType.ContainsKey(t)) {
			AudioManager.PlaySFX(m_instance.m_soundsByType[t], true);
		}
	}
	
	protected void Awake() {
		if(!m_instance) {
			m_instance = this;

			m_soundsByType = new Dictionary<TransitionType, AudioClip[]>();
			foreach(TransitionSoundGroup tsg in m_soundGroups) {
				// If a type is listed twice, its last group wins.
				m_soundsByType[tsg.m_type] = tsg.m_sfx;
			}
		} else {
			Debug.LogWarning("Transition Sounds already exists", gameObject);
		}
	}
}

[System.Serializable]
public class TransitionSoundGroup {
	public TransitionType m_type;
	public AudioClip[] m_sfx;
}
