// Part of the stand-in for the Unity engine: the object model (names, destruction, Instantiate, DontDestroyOnLoad, Find).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityStandIn;

namespace UnityEngine
{
  public class Object
  {
    string m_name = string.Empty;
    internal bool m_destroyed;
    internal bool m_destroyQueued;
    internal bool m_dontDestroyOnLoad;

    /// <summary>A component's name is its GameObject's name (Unity), so it follows a rename such as "(Clone)".</summary>
    public string name
    {
      get { Component c = this as Component; return c != null && c.m_gameObject != null ? c.m_gameObject.name : m_name; }
      set { Component c = this as Component; if (c != null && c.m_gameObject != null) c.m_gameObject.name = value; else m_name = value ?? string.Empty; }
    }

    public HideFlags hideFlags { get; set; }

    internal bool IsAlive { get { return !m_destroyed; } }

    public override string ToString() { return name + " (" + GetType().Name + ")"; }

    public static bool operator ==(Object a, Object b)
    {
      bool aNull = ReferenceEquals(a, null) || a.m_destroyed;
      bool bNull = ReferenceEquals(b, null) || b.m_destroyed;
      if (aNull || bNull) return aNull && bNull;
      return ReferenceEquals(a, b);
    }

    public static bool operator !=(Object a, Object b) { return !(a == b); }

    public static implicit operator bool(Object o) { return !ReferenceEquals(o, null) && !o.m_destroyed; }

    public override bool Equals(object o) { return o is Object other ? this == other : (o == null && this == null); }

    public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

    // Destruction ------------------------------------------------------------------

    public static void Destroy(Object obj) { Destroy(obj, 0f); }

    public static void Destroy(Object obj, float t)
    {
      if (obj == null) return;
      if (t <= 0f) Host.QueueDestroy(obj);
      else Host.QueueDestroyAt(obj, Time.time + t);
    }

    public static void DestroyObject(Object obj) { Destroy(obj); }

    public static void DestroyImmediate(Object obj)
    {
      if (obj == null) return;
      Host.DestroyNow(obj);
    }

    public static void DontDestroyOnLoad(Object target)
    {
      if (target == null) return;
      target.m_dontDestroyOnLoad = true;
      GameObject go = target as GameObject ?? (target as Component)?.gameObject;
      // This stub marks the root of a child's hierarchy as kept. Unity applies DontDestroyOnLoad
      // only to root GameObjects, or components on them, and logs a warning for a child.
      if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
    }

    // Finding ----------------------------------------------------------------------

    public static Object FindObjectOfType(Type type)
    {
      Object[] all = FindObjectsOfType(type);
      return all.Length > 0 ? all[0] : null;
    }

    public static Object[] FindObjectsOfType(Type type)
    {
      List<Object> found = new List<Object>();
      foreach (GameObject go in Host.LiveObjects())
      {
        if (!go.ActiveInHierarchy) continue;
        // When the type asked for is a base of GameObject, such as Object, this stub adds only
        // each GameObject and skips its components. Unity also returns the components.
        if (type.IsAssignableFrom(typeof(GameObject))) { found.Add(go); continue; }
        foreach (Component c in go.m_components)
          if (type.IsInstanceOfType(c) && c.IsAlive) found.Add(c);
      }
      foreach (Object asset in Host.LiveScriptableObjects())
        if (type.IsInstanceOfType(asset)) found.Add(asset);
      return TypedArray(found, type);
    }

    /// <summary>The objects in an array of the type asked for (as Unity, so the caller may cast it to T[]).</summary>
    internal static Object[] TypedArray(List<Object> found, Type type)
    {
      Array arr = Array.CreateInstance(typeof(Object).IsAssignableFrom(type) ? type : typeof(Object), found.Count);
      for (int i = 0; i < found.Count; i++) arr.SetValue(found[i], i);
      return (Object[])arr;
    }

    // Instantiate ------------------------------------------------------------------

    public static Object Instantiate(Object original)
    {
      return Cloner.Clone(original, null, null);
    }

    public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
    {
      return Cloner.Clone(original, position, rotation);
    }
  }

  /// <summary>Deep copy of a GameObject hierarchy with its components, references inside the copy remapped.</summary>
  internal static class Cloner
  {
    const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    public static Object Clone(Object original, Vector3? position, Quaternion? rotation)
    {
      if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
      GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
      if (srcRoot == null)
      {
        // A plain asset (material, scriptable object ...): copy its fields.
        Object copy = (Object)CreateInstance(original.GetType());
        // For a plain asset, this stub copies every field, serialized or not, and keeps arrays and
        // lists shared with the original. Unity's Instantiate copies only serialized fields and
        // gives the copy its own collections.
        CopyFields(original, copy, new Dictionary<object, object>(), true);
        copy.name = original.name + "(Clone)";
        if (copy is ScriptableObject so) Host.RegisterScriptableObject(so);
        return copy;
      }

      Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
      List<GameObject> created = new List<GameObject>();
      Host.BeginDeferredAwake();
      GameObject root;
      try
      {
        root = CopyHierarchy(srcRoot, null, map, created);
        foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
        {
          if (pair.Key is Component src && !(src is Transform))
          {
            CopyFields(src, pair.Value, map, src.GetType().Assembly == typeof(Object).Assembly);
            ((Component)pair.Value).AfterCopy();
          }
        }
        root.name = srcRoot.name + "(Clone)";
        root.transform.m_parent = null;
        if (position.HasValue) root.transform.position = position.Value;
        if (rotation.HasValue) root.transform.rotation = rotation.Value;
        if (!position.HasValue)
        {
          root.transform.localPosition = srcRoot.transform.position;
          root.transform.localRotation = srcRoot.transform.rotation;
        }
        root.transform.localScale = srcRoot.transform.localScale;
        // As Unity: the copy's behaviours wake (Awake, OnEnable) once the whole copy is made.
        foreach (GameObject g in created)
          foreach (Component c in g.m_components.ToArray()) Host.ComponentAdded(c);
      }
      finally { Host.EndDeferredAwake(); }

      if (original is GameObject) return root;
      return (Object)map[original];
    }

    static GameObject CopyHierarchy(GameObject src, Transform parent, Dictionary<object, object> map, List<GameObject> created)
    {
      GameObject go = new GameObject(src.name, true);
      map[src] = go;
      go.m_activeSelf = src.m_activeSelf;
      go.layer = src.layer;
      go.tag = src.tag;
      go.m_isAsset = false;
      Transform t = go.transform;
      map[src.transform] = t;
      t.m_localPosition = src.transform.m_localPosition;
      t.m_localRotation = src.transform.m_localRotation;
      t.m_localScale = src.transform.m_localScale;
      if (parent != null) t.SetParentInternal(parent);
      foreach (Component c in src.m_components)
      {
        if (c is Transform || !c.IsAlive) continue;
        Component copy = (Component)CreateInstance(c.GetType());
        map[c] = copy;
        go.AttachComponent(copy);
      }
      created.Add(go);
      Host.RegisterGameObject(go);
      foreach (Transform child in src.transform.m_children.ToArray())
        CopyHierarchy(child.gameObject, t, map, created);
      return go;
    }

    internal static object CreateInstance(Type type)
    {
      // Unity's serializer also copies serialized classes that have no parameterless constructor (without calling one).
      if (!type.IsValueType && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
        return System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
      return Activator.CreateInstance(type, true);
    }

    static bool IsSerialized(FieldInfo f)
    {
      if (f.IsNotSerialized || f.IsInitOnly || f.IsLiteral) return false;
      return f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
    }

    internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool allFields)
    {
      for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
      {
        foreach (FieldInfo f in t.GetFields(kFields))
        {
          if (f.IsLiteral || f.IsInitOnly) continue;
          if (!allFields && !IsSerialized(f)) continue;
          f.SetValue(dst, CopyValue(f.GetValue(src), map, allFields));
        }
      }
    }

    static object CopyValue(object v, Dictionary<object, object> map, bool shallow)
    {
      if (v == null) return null;
      if (v is Object o) return map.TryGetValue(o, out object mapped) ? mapped : v;
      Type type = v.GetType();
      if (type.IsPrimitive || type.IsEnum || v is string || type.IsValueType && type.Namespace == "UnityEngine") return v;
      if (v is Array arr)
      {
        Type et = type.GetElementType();
        if (shallow && !typeof(Object).IsAssignableFrom(et)) return v;
        Array copy = Array.CreateInstance(et, arr.Length);
        for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), map, shallow), i);
        return copy;
      }
      if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
      {
        if (shallow) return v;
        IList list = (IList)Activator.CreateInstance(type);
        foreach (object item in (IList)v) list.Add(CopyValue(item, map, shallow));
        return list;
      }
      if (shallow) return v;
      if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly)
      {
        if (map.TryGetValue(v, out object done)) return done;
        object copy = type.IsValueType ? v : CreateInstance(type);
        if (!type.IsValueType) map[v] = copy;
        for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
          foreach (FieldInfo f in t.GetFields(kFields))
            if (!f.IsLiteral && !f.IsNotSerialized) f.SetValue(copy, CopyValue(f.GetValue(v), map, false));
        return copy;
      }
      return v;
    }
  }
}
