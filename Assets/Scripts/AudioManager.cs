/*
 * Runs the game's audio through one scene instance reached by static calls. Background music and
 * ambience each keep a list of prioritized requests, and only the top-ranked clip plays on the
 * matching source. Play and Cancel calls edit a list and raise a flag, and LateUpdate then runs
 * the priority check once. That check starts FadeOutAndPlay when the wanted clip changes, and
 * voice uses the same coroutine directly. One-shot effects each get a temporary GameObject with
 * its own AudioSource.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
public class AudioManager : MonoBehaviour {
    public float m_fadeOutTime = 0.4f;
    /// <summary>
    /// Maps a source that is mid-fade to the clip it should play when the fade ends. A key being
    /// present marks a fade in progress, and a later request for that source only overwrites the
    /// value.
    /// </summary>
    Dictionary<AudioSource, AudioClip> m_fadeOuts = new Dictionary<AudioSource, AudioClip>();

    public AudioSource m_BGMAudioSource;
    public AudioSource m_AmbAudioSource;
    public AudioSource m_voiceAudioSource;

    /// <summary>
    /// Set by the first Awake. The Play, Cancel and voice calls log an error and return while it is
    /// null.
    /// </summary>
    static AudioManager m_instance;
    /// <summary>
    /// Once set, the Cancel calls and priority checks stop logging missing-instance errors; the
    /// Play calls still log.
    /// </summary>
    static bool m_suppressNoInstanceErrors = false;
    /// <summary>
    /// True means the request list may be out of order or its head may have changed, so LateUpdate
    /// must sort and re-check it.
    /// </summary>
    static bool m_checkBGM = false;
    static bool m_checkAmb = false;

    // Musics
    static float m_bgmVolume = 0.7f;
    static float m_ambVolume = 1.0f;
    static float m_sfxVolume = 0.7f;
    static float m_voiceVolume = 0.7f;
    /// <summary>
    /// Unsorted between a Play call and the next LateUpdate; CheckBGMPriority sorts the list so
    /// that index 0 is the request that plays.
    /// </summary>
    static List<AudioRequest> m_bgmRequests = new List<AudioRequest>();
    static List<AudioRequest> m_ambientRequests = new List<AudioRequest>();

    // For pausing the app
    static int m_bgmTime = 0;
    static int m_ambTime = 0;
    static int m_voiceTime = 0;

    /// <summary>
    /// Shared by every array passed to PlaySFX(AudioClip[]) and never reset.
    /// </summary>
    static int fakeRandomCounter = 0;

    /// <summary>
    /// Returns the request as a handle for CancelBGM. Higher priority wins, and on a tie the newest
    /// request wins; nothing is heard until LateUpdate.
    /// </summary>
    public static AudioRequest PlayBGM(AudioClip clip, int priority) {
        if(m_instance == null) {
            Debug.LogError("No AudioManager singleton");
            return null;
        }
        AudioRequest ar = new AudioRequest(clip, priority);
        m_bgmRequests.Add(ar);
        m_checkBGM = true;
        return ar;
    }
    public static void CancelBGM(AudioClip clip) {
        if(m_instance == null) {
            if(!m_suppressNoInstanceErrors)
                Debug.LogError("No AudioManager singleton");
            return;
        }
        // Sorts only when the list is dirty, so FindIndex hits the highest-ranked request with
        // this clip; when the flag is clear, the list is still sorted from the last check.
        // Removing index 0 changes what should play.
        if(m_checkBGM) {
            m_bgmRequests.Sort(new System.Comparison<AudioRequest>(AudioRequest.Compare));
        }
        int idx = m_bgmRequests.FindIndex((AudioRequest ar) => { return ar.clip == clip; });
        if(idx >= 0)
            m_bgmRequests.RemoveAt(idx);
        if(idx == 0)
            m_checkBGM = true;
    }
    public static void CancelBGM(int priority) {
        if(m_instance == null) {
            if(!m_suppressNoInstanceErrors)
                Debug.LogError("No AudioManager singleton");
            return;
        }
        if(m_checkBGM) {
            m_bgmRequests.Sort(new System.Comparison<AudioRequest>(AudioRequest.Compare));
        }
        int idx = m_bgmRequests.FindIndex((AudioRequest ar) => { return ar.priority == priority; });
        if(idx >= 0)
            m_bgmRequests.RemoveAt(idx);
        if(idx == 0)
            m_checkBGM = true;
    }
    public static void CancelBGM(AudioRequest ar) {
        if(m_instance == null) {
            if(!m_suppressNoInstanceErrors)
                Debug.LogError("No AudioManager singleton");
            return;
        }
        // Doesn't sort: an unsorted list already has the flag set, so the idx == 0 test only
        // matters on a sorted list. A request no longer in the list falls back to cancelling the
        // highest-ranked request with the same clip.
        int idx = m_bgmRequests.IndexOf(ar);
        if(idx >= 0) {
            m_bgmRequests.RemoveAt(idx);
            Debug.Log("SFX REMOVING AR: " + ar.timestamp);
        } else {
            CancelBGM(ar.clip);
            Debug.Log("SFX REMOVING GENERIC " + (ar.clip).name);
        }
        if(idx == 0)
            m_checkBGM = true;
    }

    public static AudioRequest PlayAmb(AudioClip clip, int priority) {
        if(m_instance == null) {
            Debug.LogError("No AudioManager singleton");
            return null;
        }
        AudioRequest ar = new AudioRequest(clip, priority);
        m_ambientRequests.Add(ar);
        m_checkAmb = true;
        return ar;
    }
    public static void CancelAmb(AudioClip clip) {
        if(m_instance == null) {
            if(!m_suppressNoInstanceErrors)
                Debug.LogError("No AudioManager singleton");
            return;
        }
        if(m_checkAmb) {
            m_ambientRequests.Sort(new System.Comparison<AudioRequest>(AudioRequest.Compare));
        }
        int idx = m_ambientRequests.FindIndex((AudioRequest ar) => { return ar.clip == clip; });
        if(idx >= 0)
            m_ambientRequests.RemoveAt(idx);
        if(idx == 0)
            m_checkAmb = true;
    }
    public static void CancelAmb(int priority) {
        if(m_instance == null) {
            if(!m_suppressNoInstanceErrors)
                Debug.LogError("No AudioManager singleton");
            return;
        }
        if(m_checkAmb) {
            m_ambientRequests.Sort(new System.Comparison<AudioRequest>(AudioRequest.Compare));
        }
        int idx = m_ambientRequests.FindIndex((AudioRequest ar) => { return ar.priority == priority; });
        if(idx >= 0)
            m_ambientRequests.RemoveAt(idx);
        if(idx == 0)
            m_checkAmb = true;
    }
    public static void CancelAmb(AudioRequest ar) {
        if(m_instance == null) {
            if(!m_suppressNoInstanceErrors)
                Debug.LogError("No AudioManager singleton");
            return;
        }
        int idx = m_ambientRequests.IndexOf(ar);
        if(idx >= 0) {
            m_ambientRequests.RemoveAt(idx);
        } else {
            CancelAmb(ar.clip);
        }
        if(idx == 0)
            m_checkAmb = true;
    }

    /// <summary>
    /// Plays a clip once at the given volume, ignoring SFXVolume and time scale. Any exception,
    /// such as from a null clip, is logged and gives null.
    /// </summary>
    public static AudioSource PlayNoise(AudioClip clip, float vol) {
        try {
            GameObject g = new GameObject("AudioManager One-Shot: " + clip.name);
            g.transform.position = Vector3.zero;
            AudioSource source = g.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = vol;
            source.Play();

            Destroy(g, clip.length);
            return source;
        } catch(System.Exception e) {
            Debug.LogError("Failed to play Noise: " + e.ToString());
            return null;
        }
    }

    public static AudioSource PlaySFX(AudioClip clip) {
        return PlaySFX(clip, false);
    }
    /// <summary>
    /// Volume is read from SFXVolume at start and not updated afterwards. Pitch follows
    /// Time.timeScale, so at 0.5 the effect plays at half pitch. Looping sources are not destroyed
    /// here; the caller owns them.
    /// </summary>
    public static AudioSource PlaySFX(AudioClip clip, bool dontDestroyOnLoad, bool bLoop = false) {
        try {
            GameObject g = new GameObject("AudioManager One-Shot: " + clip.name);
            g.transform.position = Vector3.zero;
            AudioSource source = g.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = SFXVolume;
            source.loop = bLoop;
            source.Play();
            source.pitch = Time.timeScale;

            if(dontDestroyOnLoad)
                DontDestroyOnLoad(g);

            if(!bLoop) { Destroy(g, clip.length); }
            return source;
        } catch(System.Exception e) {
            Debug.LogError("Failed to play SFX: " + e.ToString());
            return null;
        }
    }
    public static AudioSource PlaySFX(AudioClip[] clips) {
        return PlaySFX(clips, false);
    }
    public static AudioSource PlaySFX(AudioClip[] clips, bool dontDestroyOnLoad) {
        // An empty array gives null. The counter grows by 1 or 2, because Random.Range with int
        // bounds excludes 3. With three clips, index 0 is followed by 1 or 2, so consecutive calls
        // on one array of three or more clips never repeat a clip.
        if(clips.Length == 0) { return null; }
        AudioSource source = PlaySFX(clips[fakeRandomCounter % clips.Length], dontDestroyOnLoad, false);
        fakeRandomCounter += Random.Range(1, 3);
        return source;
    }

    public static void PlayVoice(AudioClip clip) {
        if(m_instance == null) {
            Debug.LogError("No AudioManager singleton");
            return;
        }
        // Voice has no request list: the latest call wins, and during a fade it only swaps the
        // clip that plays afterwards.
        m_instance.StartCoroutine(
            m_instance.FadeOutAndPlay(clip, m_instance.m_voiceAudioSource, m_voiceVolume)
            );
    }

    public static void StopVoice() {
        if(m_instance == null) {
            Debug.LogError("No AudioManager singleton");
            return;
        }
        m_instance.StartCoroutine(
            m_instance.FadeOutAndPlay(null, m_instance.m_voiceAudioSource, m_voiceVolume)
            );
    }

	public static float BGMVolume {
		get { return m_bgmVolume; }
		// Clamped to 0..1 and applied to the source at once. A running fade keeps the volume it
		// started with and restores that volume when it ends.
		set {
			m_bgmVolume = Mathf.Clamp01(value);
			m_instance.m_BGMAudioSource.volume = m_bgmVolume;
		}
	}
	public static float AmbVolume {
		get { return m_ambVolume; }
		set {
			m_ambVolume = Mathf.Clamp01(value);
			m_instance.m_AmbAudioSource.volume = m_ambVolume;
		}
	}
	public static float SFXVolume {
		get { return m_sfxVolume; }
		// Stored only; it reaches effects started later by PlaySFX and is polled by
		// RespectGameSFXVolume.
		set {
			m_sfxVolume = Mathf.Clamp01(value);
		}
	}
	public static float VoiceVolume {
		get { return m_voiceVolume; }
		set {
			m_voiceVolume = Mathf.Clamp01(value);
			m_instance.m_voiceAudioSource.volume = m_voiceVolume;
		}
	}
	public static AudioClip BGMClip {
		get {
			// During a fade this is still the old clip until the switch.
			return m_instance.m_BGMAudioSource.clip;
		}
	}
	public static AudioClip AmbClip {
		get {
			return m_instance.m_AmbAudioSource.clip;
		}
	}

    /// <summary>
    /// If this source is already fading, only the target clip is replaced. Otherwise volume ramps
    /// linearly to 0 over m_fadeOutTime; with maxVol 0.7 and 0.1 s left of 0.4, the volume is
    /// 0.175. The source then stops, gets maxVol back and starts the target. A silent source skips
    /// the ramp, so the switch finishes inside StartCoroutine.
    /// </summary>
    System.Collections.IEnumerator FadeOutAndPlay(AudioClip clip, AudioSource source, float maxVol) {
        if(m_fadeOuts.ContainsKey(source)) {
            m_fadeOuts[source] = clip;
            yield break;
        }
        m_fadeOuts[source] = clip;

        bool bDoFadeOut = source.clip != null && source.isPlaying;
        if(bDoFadeOut) {
            float t = m_fadeOutTime;
            while(t > 0) {
                source.volume = maxVol * t / m_fadeOutTime;
                yield return 1;
                t -= Time.deltaTime;
            }
        }

        source.Stop();
        source.volume = maxVol;

        // Read from the map because a later call may have replaced the target during the fade.
        source.clip = m_fadeOuts[source];

        if(source.clip != null) {
            source.Play();
            source.pitch = Time.timeScale;
        }

        m_fadeOuts.Remove(source);
        yield break;
    }

    /// <summary>
    /// Sorting with AudioRequest.Compare makes index 0 the request to play; an empty list means
    /// silence.
    /// </summary>
    static void CheckBGMPriority() {
        m_bgmRequests.Sort(new System.Comparison<AudioRequest>(AudioRequest.Compare));
        AudioClip desiredClip = null;
        if(m_bgmRequests.Count > 0) {
            desiredClip = m_bgmRequests[0].clip;
        }

        if(!m_instance || !m_instance.m_BGMAudioSource) {
            if(!m_suppressNoInstanceErrors)
                Debug.LogError("BGM Priority check failed due to missing references");
            return;
        }

        // An empty request list always starts a fade to silence. Otherwise a fade starts when the
        // clip differs, or while a fade runs, so that it ends on the clip wanted now; ambient
        // follows the same rule.
        if(!desiredClip || desiredClip != m_instance.m_BGMAudioSource.clip
            || m_instance.m_fadeOuts.ContainsKey(m_instance.m_BGMAudioSource)) {
            m_instance.StartCoroutine(
                m_instance.FadeOutAndPlay(desiredClip, m_instance.m_BGMAudioSource, m_bgmVolume)
                );
        }

    }
    static void CheckAmbientPriority() {
        m_ambientRequests.Sort(new System.Comparison<AudioRequest>(AudioRequest.Compare));
        AudioClip desiredClip = null;
        if(m_ambientRequests.Count > 0) {
            desiredClip = m_ambientRequests[0].clip;
        }

        if(!m_instance || !m_instance.m_AmbAudioSource) {
            if(!m_suppressNoInstanceErrors)
                Debug.LogError("Ambient Priority check failed due to missing references");
            return;
        }

        if(desiredClip != m_instance.m_AmbAudioSource.clip
            || m_instance.m_fadeOuts.ContainsKey(m_instance.m_AmbAudioSource)) {
            m_instance.StartCoroutine(
                m_instance.FadeOutAndPlay(desiredClip, m_instance.m_AmbAudioSource, m_ambVolume)
                );
        }
    }

    public static void ForcePause() {
        // A source that was not playing keeps -1, so ForceResume leaves it alone.
        m_bgmTime = m_ambTime = m_voiceTime = -1;
        if(m_instance.m_BGMAudioSource.isPlaying) {
            m_bgmTime = m_instance.m_BGMAudioSource.timeSamples;
            m_instance.m_BGMAudioSource.Pause();
        }
        if(m_instance.m_AmbAudioSource.isPlaying) {
            m_ambTime = m_instance.m_AmbAudioSource.timeSamples;
            m_instance.m_AmbAudioSource.Pause();
        }
        if(m_instance.m_voiceAudioSource.isPlaying) {
            m_voiceTime = m_instance.m_voiceAudioSource.timeSamples;
            m_instance.m_voiceAudioSource.Pause();
        }
    }
    public static void ForceResume() {
        if(m_bgmTime != -1) {
            m_instance.m_BGMAudioSource.Play();
            m_instance.m_BGMAudioSource.timeSamples = m_bgmTime;
        }
        if(m_ambTime != -1) {
            m_instance.m_AmbAudioSource.Play();
            m_instance.m_AmbAudioSource.timeSamples = m_ambTime;
        }
        if(m_voiceTime != -1) {
            m_instance.m_voiceAudioSource.Play();
            m_instance.m_voiceAudioSource.timeSamples = m_voiceTime;
        }
    }

    void Awake() {
        // Later instances warn and stay in the scene, but the static calls ignore them.
        if(m_instance != null) {
            Debug.LogWarning("Multiple instances of AudioManager singleton.");
        } else {
            m_instance = this;
        }
    }
    void OnApplicationQuit() {
        // Get these guys off so they don't get angry when we clean house.
        m_suppressNoInstanceErrors = true;
    }
    void LateUpdate() {
        // Flags are cleared before each check, so any number of calls in one frame leads to one
        // re-check per list.
        if(m_checkBGM) {
            m_checkBGM = false;
            CheckBGMPriority();
        }
        if(m_checkAmb) {
            m_checkAmb = false;
            CheckAmbientPriority();
        }
    }
}
