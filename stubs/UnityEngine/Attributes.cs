// Part of the stand-in for the Unity engine: the attributes the scripts carry and the small enums of the object model.
using System;

namespace UnityEngine
{
  [AttributeUsage(AttributeTargets.Field)]
  public sealed class SerializeField : Attribute { }

  [AttributeUsage(AttributeTargets.Field)]
  public sealed class HideInInspector : Attribute { }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class AddComponentMenu : Attribute
  {
    public AddComponentMenu(string menuName) { }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
  public sealed class RequireComponent : Attribute
  {
    public Type m_Type0, m_Type1;
    public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    /// <summary>
    /// Takes at most two types; Unity also has a three-type constructor that fills an m_Type2
    /// field.
    /// </summary>
    public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) { m_Type1 = requiredComponent2; }
  }

  [AttributeUsage(AttributeTargets.Method)]
  public sealed class ContextMenu : Attribute
  {
    public ContextMenu(string name) { }
  }

  [AttributeUsage(AttributeTargets.Class)]
  public sealed class ExecuteInEditMode : Attribute { }

  public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSave = 4, NotEditable = 8, HideAndDontSave = 13 }

  public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

  public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
}
