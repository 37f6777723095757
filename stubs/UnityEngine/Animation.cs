// Part of the stand-in for the Unity engine: the legacy Animation component, its states, clips and clip events (time runs; no pose is applied).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
  public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

  public sealed class AnimationEvent
  {
    public float time { get; set; }
    public string functionName { get; set; }
    public string stringParameter { get; set; }
    public int intParameter { get; set; }
    public float floatParameter { get; set; }
    public Object objectReferenceParameter { get; set; }
  }

  public sealed class AnimationClip : Object
  {
    float m_length;
    readonly List<AnimationEvent> m_events = new List<AnimationEvent>();

    internal AnimationClip() { }

    /// <summary>Host-facing: no art exists, so the host or a test makes clips of a given length in seconds.</summary>
    public AnimationClip(string name, float length)
    {
      this.name = name;
      m_length = length < 0f ? 0f : length;
    }

    public float length { get { return m_length; } }
    public WrapMode wrapMode { get; set; }

    public AnimationEvent[] events { get { return m_events.ToArray(); } }

    public void AddEvent(AnimationEvent evt)
    {
      if (evt == null) return;
      int i = m_events.Count;
      while (i > 0 && m_events[i - 1].time > evt.time) i--;
      m_events.Insert(i, evt);
    }
  }

  public sealed class AnimationState
  {
    readonly AnimationClip m_clip;
    readonly string m_name;
    float m_time;
    bool m_enabled;
    internal bool m_atStart; // events at the start time are still due

    internal AnimationState(AnimationClip clip, string name, WrapMode wrapMode)
    {
      m_clip = clip;
      m_name = name;
      this.wrapMode = wrapMode;
      speed = 1f;
    }

    public string name { get { return m_name; } }
    public AnimationClip clip { get { return m_clip; } }
    public float length { get { return m_clip != null ? m_clip.length : 0f; } }
    public float speed { get; set; }
    public float weight { get; set; }
    public WrapMode wrapMode { get; set; }

    /// <summary>An enabled state plays: its time runs each frame.</summary>
    public bool enabled
    {
      get { return m_enabled; }
      set
      {
        if (value && !m_enabled) m_atStart = m_time == 0f;
        m_enabled = value;
      }
    }

    /// <summary>Setting the time jumps there; events in between are not sent.</summary>
    public float time { get { return m_time; } set { m_time = value; m_atStart = false; } }

    public float normalizedTime
    {
      get { return length > 0f ? m_time / length : 0f; }
      set { time = value * length; }
    }

    internal void Rewind() { m_time = 0f; m_atStart = true; }

    internal void Stop() { m_enabled = false; Rewind(); }

    /// <summary>Advances the time; collects the clip events passed on the way.</summary>
    internal void Advance(float dt, List<KeyValuePair<float, AnimationEvent>> fired)
    {
      float len = length;
      float from = m_time;
      float to = from + dt * speed;
      bool inclusive = m_atStart;
      m_atStart = false;
      WrapMode mode = wrapMode == WrapMode.Default ? WrapMode.Once : wrapMode;
      AnimationEvent[] events = m_clip != null ? m_clip.events : new AnimationEvent[0];

      if ((mode == WrapMode.Loop || mode == WrapMode.PingPong) && len > 0f)
      {
        float cycle = mode == WrapMode.Loop ? len : 2f * len;
        foreach (AnimationEvent e in events)
        {
          float et = Math.Min(Math.Max(e.time, 0f), len);
          Collect(fired, e, et, cycle, from, to, inclusive);
          if (mode == WrapMode.PingPong && et > 0f && et < len) Collect(fired, e, 2f * len - et, cycle, from, to, inclusive);
        }
        m_time = to % cycle;
        return;
      }

      float end = Math.Min(to, len);
      foreach (AnimationEvent e in events)
      {
        float et = Math.Min(Math.Max(e.time, 0f), len);
        if ((et > from || inclusive && et == from) && et <= end) fired.Add(new KeyValuePair<float, AnimationEvent>(et - from, e));
      }
      if (mode == WrapMode.ClampForever) m_time = end;
      else if (to >= len) Stop();
      else m_time = to;
    }

    static void Collect(List<KeyValuePair<float, AnimationEvent>> fired, AnimationEvent e, float at, float cycle, float from, float to, bool inclusive)
    {
      float o = at + Math.Max(0f, (float)Math.Ceiling((from - at) / cycle)) * cycle;
      if (o < from || o == from && !inclusive) o += cycle;
      for (int n = 0; o <= to && n < 1000; n++, o += cycle)
        fired.Add(new KeyValuePair<float, AnimationEvent>(o - from, e));
    }
  }

  /// <summary>Legacy animation: a table of named states, each playing a clip in time.</summary>
  public class Animation : Behaviour, IEnumerable
  {
    AnimationClip m_clip;
    List<AnimationState> m_states = new List<AnimationState>();
    bool m_playAutomatically = true;
    WrapMode m_wrapMode;
    bool m_startHandled;

    /// <summary>The default clip; it is also a state under its own name.</summary>
    public AnimationClip clip
    {
      get { return m_clip; }
      set { m_clip = value; EnsureDefaultState(); }
    }

    public bool playAutomatically { get { return m_playAutomatically; } set { m_playAutomatically = value; } }

    /// <summary>Sets the wrap mode of every state; clips added later with a Default wrap mode take it too.</summary>
    public WrapMode wrapMode
    {
      get { return m_wrapMode; }
      set { m_wrapMode = value; foreach (AnimationState s in m_states) s.wrapMode = value; }
    }

    public bool isPlaying
    {
      get
      {
        foreach (AnimationState s in m_states) if (s.enabled) return true;
        return false;
      }
    }

    public AnimationState this[string name] { get { EnsureDefaultState(); return Find(name); } }

    /// <summary>Host-facing: gives this component a clip under a state name (as the scene's clip list would).</summary>
    public void AddClip(AnimationClip clip, string newName)
    {
      if (clip == null || newName == null) return;
      AnimationState old = Find(newName);
      AnimationState state = new AnimationState(clip, newName, clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_wrapMode);
      if (old != null) m_states[m_states.IndexOf(old)] = state;
      else m_states.Add(state);
    }

    public AnimationClip GetClip(string name)
    {
      AnimationState s = this[name];
      return s != null ? s.clip : null;
    }

    public bool Play()
    {
      return m_clip != null && Play(m_clip.name);
    }

    /// <summary>Stops the other states and plays this one (from its start unless it is already playing).</summary>
    public bool Play(string animation)
    {
      m_startHandled = true;
      AnimationState state = this[animation];
      if (state == null)
      {
        Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
        return false;
      }
      foreach (AnimationState s in m_states)
        if (s != state) s.Stop();
      if (!state.enabled) state.Rewind();
      state.enabled = true;
      state.weight = 1f;
      return true;
    }

    /// <summary>No blending here: the same as Play.</summary>
    public void CrossFade(string animation, float fadeLength = 0.3f) { Play(animation); }

    public bool IsPlaying(string name)
    {
      AnimationState s = this[name];
      return s != null && s.enabled;
    }

    /// <summary>Stops every state and rewinds it.</summary>
    public void Stop()
    {
      m_startHandled = true;
      foreach (AnimationState s in m_states) s.Stop();
    }

    public void Rewind()
    {
      foreach (AnimationState s in m_states) s.Rewind();
    }

    /// <summary>Would apply the current pose; nothing is drawn here.</summary>
    public void Sample() { }

    public IEnumerator GetEnumerator()
    {
      EnsureDefaultState();
      return m_states.ToArray().GetEnumerator();
    }

    AnimationState Find(string name)
    {
      foreach (AnimationState s in m_states) if (s.name == name) return s;
      return null;
    }

    void EnsureDefaultState()
    {
      if (m_clip != null && Find(m_clip.name) == null) AddClip(m_clip, m_clip.name);
    }

    internal override void EngineUpdate()
    {
      EnsureDefaultState();
      if (!m_startHandled)
      {
        m_startHandled = true;
        if (m_playAutomatically && m_clip != null) Play();
      }
      List<KeyValuePair<float, AnimationEvent>> fired = new List<KeyValuePair<float, AnimationEvent>>();
      foreach (AnimationState s in m_states.ToArray())
        if (s.enabled) s.Advance(Time.deltaTime, fired);
      if (fired.Count == 0) return;
      fired.Sort((a, b) => a.Key.CompareTo(b.Key));
      foreach (KeyValuePair<float, AnimationEvent> f in fired)
      {
        if (!IsAlive || gameObject == null || string.IsNullOrEmpty(f.Value.functionName)) continue;
        gameObject.SendMessage(f.Value.functionName, EventArgument(f.Value), SendMessageOptions.DontRequireReceiver);
      }
    }

    /// <summary>As Unity: a receiver taking an int, float, string or Object gets that parameter of the event; others get the event.</summary>
    object EventArgument(AnimationEvent e)
    {
      foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
      {
        MethodInfo m = Host.FindMethod(mb.GetType(), e.functionName, true);
        if (m == null) continue;
        Type p = m.GetParameters()[0].ParameterType;
        if (p == typeof(int)) return e.intParameter;
        if (p == typeof(float)) return e.floatParameter;
        if (p == typeof(string)) return e.stringParameter;
        if (typeof(Object).IsAssignableFrom(p)) return e.objectReferenceParameter;
        return e;
      }
      return e;
    }

    /// <summary>An Instantiate copy gets its own states, fresh (stopped, at time 0), and plays automatically at its start.</summary>
    internal override void AfterCopy()
    {
      List<AnimationState> states = new List<AnimationState>();
      foreach (AnimationState s in m_states) states.Add(new AnimationState(s.clip, s.name, s.wrapMode) { speed = s.speed });
      m_states = states;
      m_startHandled = false;
    }
  }
}
