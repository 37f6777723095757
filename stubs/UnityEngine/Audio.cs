// Part of the stand-in for the Unity engine: audio clips, sources and the listener (no sound is made; play time is kept).
using UnityStandIn;

namespace UnityEngine
{
  public class AudioClip : Object
  {
    float m_length;

    internal AudioClip() { }

    /// <summary>Host-facing: no art exists, so the host or a test makes clips of a given length in seconds.</summary>
    public AudioClip(string name, float length)
    {
      this.name = name;
      m_length = length < 0f ? 0f : length;
    }

    public float length { get { return m_length; } }
    public int frequency { get { return 44100; } }
  }

  public class AudioSource : Behaviour
  {
    AudioClip m_clip;
    float m_volume = 1f;
    float m_time;
    bool m_playing, m_paused, m_wasStarted;

    public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
    public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
    public float pitch { get; set; } = 1f;
    public bool loop { get; set; }
    public bool playOnAwake { get; set; } = true;

    /// <summary>Playing, and not paused by Pause.</summary>
    public bool isPlaying { get { return m_playing && !m_paused && m_clip != null; } }

    public int timeSamples
    {
      get { return m_clip == null ? 0 : (int)(m_time * m_clip.frequency); }
      set { m_time = m_clip == null ? 0f : Mathf.Clamp((float)value / m_clip.frequency, 0f, m_clip.length); }
    }

    /// <summary>Starts the clip from its beginning (a source without a clip stays silent).</summary>
    public void Play()
    {
      m_wasStarted = true;
      m_time = 0f;
      m_paused = false;
      m_playing = m_clip != null;
    }

    public void Pause() { m_paused = m_playing; }

    public void Stop()
    {
      m_wasStarted = true;
      m_playing = m_paused = false;
      m_time = 0f;
    }

    /// <summary>
    /// Audio runs on real time, as in Unity (Time.timeScale does not slow it; pitch does). Held while
    /// paused or while AudioListener.pause; stops (or wraps, if looping) once the clip's length has passed.
    /// </summary>
    internal override void EngineUpdate()
    {
      if (!m_wasStarted)
      {
        m_wasStarted = true;
        if (playOnAwake && m_clip != null) Play();
      }
      if (!m_playing || m_paused || AudioListener.pause) return;
      if (m_clip == null) { Stop(); return; }
      m_time += Host.FrameStep * pitch;
      float length = m_clip.length;
      if (m_time < length) return;
      if (loop && length > 0f) m_time %= length;
      else Stop();
    }
  }

  public class AudioListener : Behaviour
  {
    public static bool pause { get; set; }

    /// <summary>Engine-internal: back to the start-up state (for Host.Reset).</summary>
    internal static void ResetStatics() { pause = false; }
  }
}
