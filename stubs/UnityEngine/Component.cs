// Part of the stand-in for the Unity engine: Component, Behaviour, MonoBehaviour, ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
  public class Component : Object
  {
    internal GameObject m_gameObject;

    public GameObject gameObject { get { return m_gameObject; } }
    public Transform transform { get { return m_gameObject != null ? m_gameObject.transform : null; } }

    // The shortcuts and the lookups below are the GameObject's.
    public Renderer renderer { get { return m_gameObject.renderer; } }
    public Animation animation { get { return m_gameObject.animation; } }
    public Collider collider { get { return m_gameObject.collider; } }
    public Camera camera { get { return m_gameObject.camera; } }
    public AudioSource audio { get { return m_gameObject.audio; } }
    public ParticleEmitter particleEmitter { get { return m_gameObject.particleEmitter; } }
    public ParticleSystem particleSystem { get { return m_gameObject.particleSystem; } }
    public GUIText guiText { get { return m_gameObject.guiText; } }

    public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
    public Component GetComponent(Type type) { return m_gameObject.GetComponent(type); }
    public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
    public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }

    public void SendMessage(string methodName) { m_gameObject.SendMessage(methodName); }
    public void SendMessage(string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
    public void BroadcastMessage(string methodName, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, options); }

    /// <summary>Engine components (animation, audio, particles) advance here once a frame.</summary>
    internal virtual void EngineUpdate() { }

    /// <summary>Called on an Instantiate copy after its fields were copied, to give it its own containers.</summary>
    internal virtual void AfterCopy() { }

    internal bool IsRunning
    {
      get
      {
        if (!IsAlive || m_gameObject == null || !m_gameObject.ActiveInHierarchy) return false;
        Behaviour b = this as Behaviour;
        return b == null || b.enabled;
      }
    }
  }

  public class Behaviour : Component
  {
    internal bool m_enabled = true;

    public bool enabled
    {
      get { return m_enabled; }
      set
      {
        if (m_enabled == value) return;
        m_enabled = value;
        if (this is MonoBehaviour mb && mb.m_awoken && m_gameObject != null && m_gameObject.ActiveInHierarchy)
        {
          if (value) Host.Invoke(mb, "OnEnable");
          else Host.Invoke(mb, "OnDisable");
        }
      }
    }
  }

  public class MonoBehaviour : Behaviour
  {
    internal bool m_awoken;
    internal bool m_started;
    internal readonly List<Coroutine> m_coroutines = new List<Coroutine>();

    public Coroutine StartCoroutine(IEnumerator routine)
    {
      return Host.StartCoroutine(this, routine, null);
    }

    public Coroutine StartCoroutine(string methodName)
    {
      // Only a parameterless method is found, and Unity's StartCoroutine(string, object) overload,
      // which passes an argument, is absent here.
      System.Reflection.MethodInfo m = Host.FindMethod(GetType(), methodName, false);
      if (m == null)
      {
        Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
        return null;
      }
      return Host.StartCoroutine(this, (IEnumerator)m.Invoke(this, null), methodName);
    }

    public void StopCoroutine(string methodName)
    {
      foreach (Coroutine c in m_coroutines.ToArray())
        if (c.m_methodName == methodName) c.Stop();
    }

    public void StopAllCoroutines()
    {
      foreach (Coroutine c in m_coroutines.ToArray()) c.Stop();
    }
  }

  public class ScriptableObject : Object
  {
    public ScriptableObject() { Host.RegisterScriptableObject(this); }

    public static T CreateInstance<T>() where T : ScriptableObject
    {
      return (T)CreateInstance(typeof(T));
    }

    public static ScriptableObject CreateInstance(Type type)
    {
      ScriptableObject so = (ScriptableObject)Cloner.CreateInstance(type);
      Host.Invoke(so, "Awake");
      Host.Invoke(so, "OnEnable");
      return so;
    }
  }
}
