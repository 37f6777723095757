// Part of the stand-in for the Unity engine: GameObject (components, activation, messages).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
  public sealed class GameObject : Object
  {
    internal readonly List<Component> m_components = new List<Component>();
    internal bool m_activeSelf = true;
    internal bool m_isAsset;
    Transform m_transform;
    string m_tag = "Untagged";

    public GameObject(string name) : this(name, false) { }

    public GameObject(string name, params Type[] components) : this(name, false)
    {
      foreach (Type t in components) AddComponent(t);
    }

    internal GameObject(string name, bool bare)
    {
      this.name = name;
      m_transform = new Transform();
      m_transform.m_gameObject = this;
      m_transform.name = name;
      m_components.Add(m_transform);
      if (!bare) Host.RegisterGameObject(this);
    }

    public Transform transform { get { return m_transform; } }
    public GameObject gameObject { get { return this; } }
    /// <summary>
    /// Any integer is accepted; Unity reports an error for a layer outside 0 to 31.
    /// </summary>
    public int layer { get; set; }
    /// <summary>
    /// Any string is accepted as a tag here, unlike Unity, which reports an error when the tag is
    /// not defined in the project.
    /// </summary>
    public string tag { get { return m_tag; } set { m_tag = value; } }

    public Renderer renderer { get { return GetComponent<Renderer>(); } }
    public Animation animation { get { return GetComponent<Animation>(); } }
    public Collider collider { get { return GetComponent<Collider>(); } }
    public Camera camera { get { return GetComponent<Camera>(); } }
    public AudioSource audio { get { return GetComponent<AudioSource>(); } }
    public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
    public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
    public GUIText guiText { get { return GetComponent<GUIText>(); } }

    // Activation ---------------------------------------------------------------------

    public bool activeSelf { get { return m_activeSelf; } }

    internal bool ActiveInHierarchy
    {
      get
      {
        if (m_isAsset || !IsAlive) return false;
        for (Transform t = m_transform; t != null; t = t.m_parent)
          if (!t.gameObject.m_activeSelf) return false;
        return true;
      }
    }

    public bool activeInHierarchy { get { return ActiveInHierarchy; } }

    /// <summary>Unity 3 style: sets this object's own active flag.</summary>
    public bool active
    {
      get { return ActiveInHierarchy; }
      set { if (m_activeSelf != value) SetActive(value, false); }
    }

    public void SetActiveRecursively(bool state) { SetActive(state, true); }

    /// <summary>Sets the active flag of this object (or of its whole hierarchy); the objects that change wake or sleep.</summary>
    void SetActive(bool value, bool recursive)
    {
      List<GameObject> affected = new List<GameObject>();
      CollectHierarchy(affected);
      List<bool> before = affected.ConvertAll(g => g.ActiveInHierarchy);
      if (recursive) foreach (GameObject g in affected) g.m_activeSelf = value;
      else m_activeSelf = value;
      for (int i = 0; i < affected.Count; i++)
        Host.ActiveChanged(affected[i], before[i]);
    }

    internal void CollectHierarchy(List<GameObject> into)
    {
      into.Add(this);
      foreach (Transform child in m_transform.m_children.ToArray())
        child.gameObject.CollectHierarchy(into);
    }

    // Components -----------------------------------------------------------------------

    public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

    public Component AddComponent(Type type)
    {
      foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
        foreach (Type needed in new[] { req.m_Type0, req.m_Type1 })
          if (needed != null && GetComponent(needed) == null)
            AddComponent(needed == typeof(Renderer) ? typeof(MeshRenderer) : needed == typeof(Collider) ? typeof(BoxCollider) : needed);
      if (type == typeof(Transform)) return m_transform;
      Component c = (Component)Cloner.CreateInstance(type);
      AttachComponent(c);
      Host.ComponentAdded(c);
      return c;
    }

    internal void AttachComponent(Component c)
    {
      c.m_gameObject = this;
      c.name = name;
      m_components.Add(c);
    }

    public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }

    public Component GetComponent(Type type)
    {
      foreach (Component c in m_components)
        if (c.IsAlive && type.IsInstanceOfType(c)) return c;
      return null;
    }

    public T[] GetComponents<T>() { return Array.ConvertAll(GetComponents(typeof(T)), c => (T)(object)c); }

    public Component[] GetComponents(Type type)
    {
      List<Component> list = new List<Component>();
      foreach (Component c in m_components)
        if (c.IsAlive && type.IsInstanceOfType(c)) list.Add(c);
      return list.ToArray();
    }

    public T GetComponentInChildren<T>()
    {
      T[] all = GetComponentsInChildren<T>(false);
      return all.Length > 0 ? all[0] : default(T);
    }

    public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

    public T[] GetComponentsInChildren<T>(bool includeInactive)
    {
      List<T> list = new List<T>();
      List<GameObject> all = new List<GameObject>();
      CollectHierarchy(all);
      foreach (GameObject g in all)
        if (includeInactive || g.ActiveInHierarchy)
          list.AddRange(g.GetComponents<T>());
      return list.ToArray();
    }

    // Messages ------------------------------------------------------------------------

    public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
    public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }

    public void SendMessage(string methodName, object value, SendMessageOptions options)
    {
      if (!Deliver(methodName, value) && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }

    public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
    {
      List<GameObject> all = new List<GameObject>();
      CollectHierarchy(all);
      bool any = false;
      foreach (GameObject g in all)
        if (g.ActiveInHierarchy) any |= g.Deliver(methodName, parameter);
      if (!any && options == SendMessageOptions.RequireReceiver)
        Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
    }

    bool Deliver(string methodName, object value)
    {
      if (!ActiveInHierarchy) return false;
      bool any = false;
      foreach (Component c in m_components.ToArray())
      {
        if (!(c is MonoBehaviour) || !c.IsAlive) continue;
        MethodInfo m = Host.FindMessage(c.GetType(), methodName, value);
        if (m == null) continue;
        any = true;
        Host.Call(c, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
      }
      return any;
    }

    // Finding -------------------------------------------------------------------------

    public static GameObject Find(string name)
    {
      bool rootOnly = name.StartsWith("/");
      string[] path = name.TrimStart('/').Split('/');
      foreach (GameObject go in Host.LiveObjects())
      {
        if (!go.ActiveInHierarchy || go.name != path[0]) continue;
        if (rootOnly && go.transform.parent != null) continue;
        Transform t = go.transform;
        for (int i = 1; i < path.Length && t != null; i++) t = t.Find(path[i]);
        if (t != null) return t.gameObject;
      }
      return null;
    }

    /// <summary>
    /// An unknown tag gives an empty array in this stub, unlike Unity, which throws for a tag that
    /// is not defined.
    /// </summary>
    public static GameObject[] FindGameObjectsWithTag(string tag)
    {
      List<GameObject> list = new List<GameObject>();
      foreach (GameObject go in Host.LiveObjects())
        if (go.ActiveInHierarchy && go.m_tag == tag) list.Add(go);
      return list.ToArray();
    }
  }
}
