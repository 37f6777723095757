// Part of the stand-in for the Unity engine: Transform hierarchy with local and world position, rotation and scale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
  public enum Space { World = 0, Self = 1 }

  public class Transform : Component, IEnumerable
  {
    internal Vector3 m_localPosition = Vector3.zero;
    internal Quaternion m_localRotation = Quaternion.identity;
    internal Vector3 m_localScale = Vector3.one;
    internal Transform m_parent;
    internal readonly List<Transform> m_children = new List<Transform>();

    internal Transform() { }

    public Transform parent
    {
      get { return m_parent; }
      set
      {
        Vector3 pos = position;
        Quaternion rot = rotation;
        Vector3 scale = lossyScale;
        SetParentInternal(value);
        position = pos;
        rotation = rot;
        Vector3 ps = m_parent != null ? m_parent.lossyScale : Vector3.one;
        m_localScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
      }
    }

    static float Div(float a, float b) { return b == 0f ? a : a / b; }

    internal void SetParentInternal(Transform value)
    {
      if (m_parent != null) m_parent.m_children.Remove(this);
      m_parent = value;
      if (value != null) value.m_children.Add(this);
    }

    public Transform root
    {
      get
      {
        Transform t = this;
        while (t.m_parent != null) t = t.m_parent;
        return t;
      }
    }

    public int childCount { get { return m_children.Count; } }
    public Transform GetChild(int index) { return m_children[index]; }

    /// <summary>
    /// Only direct children with exactly this name match here. Unity's Find also takes a
    /// slash-separated path such as "a/b" to reach deeper descendants.
    /// </summary>
    public Transform Find(string name)
    {
      foreach (Transform c in m_children)
        if (c.IsAlive && c.gameObject.name == name) return c;
      return null;
    }

    public bool IsChildOf(Transform parent)
    {
      for (Transform t = this; t != null; t = t.m_parent)
        if (t == parent) return true;
      return false;
    }

    public void DetachChildren()
    {
      foreach (Transform c in m_children.ToArray()) c.parent = null;
    }

    public IEnumerator GetEnumerator()
    {
      return m_children.FindAll(c => c.IsAlive).GetEnumerator();
    }

    // Local ------------------------------------------------------------------------

    public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
    public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
    public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
    public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

    // World ------------------------------------------------------------------------

    public Vector3 position
    {
      get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
      set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
    }

    public Quaternion rotation
    {
      get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
      set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
    }

    public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

    public Vector3 lossyScale
    {
      get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); }
    }

    public Vector3 TransformPoint(Vector3 p)
    {
      Vector3 local = m_localRotation * Vector3.Scale(m_localScale, p) + m_localPosition;
      return m_parent == null ? local : m_parent.TransformPoint(local);
    }

    public Vector3 InverseTransformPoint(Vector3 p)
    {
      Vector3 local = m_parent == null ? p : m_parent.InverseTransformPoint(p);
      Vector3 v = Quaternion.Inverse(m_localRotation) * (local - m_localPosition);
      return new Vector3(Div(v.x, m_localScale.x), Div(v.y, m_localScale.y), Div(v.z, m_localScale.z));
    }


    /// <summary>Moves along the object's own axes (Space.Self).</summary>
    public void Translate(Vector3 translation) { position = position + rotation * translation; }

    public void Rotate(float x, float y, float z) { Rotate(x, y, z, Space.Self); }

    public void Rotate(float x, float y, float z, Space relativeTo)
    {
      Quaternion q = Quaternion.Euler(x, y, z);
      if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
      else rotation = q * rotation;
    }
  }
}
