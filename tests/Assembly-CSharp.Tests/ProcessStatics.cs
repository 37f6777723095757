// Test helper: for tests that start the game more than once in one process: the game's static fields (Node's once-per-process
// init flags, singletons, registered profile data, listener lists ...) are put back to the values a fresh
// process starts with. Capture must run before any game code (e.g. from a module initializer of the test
// assembly); Restore then gives each static field of Assembly-CSharp its captured start value again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

public static class ProcessStatics
{
  sealed class Start
  {
    public FieldInfo field;
    public object value;
  }

  static List<Start> s_starts;

  /// <summary>Runs every static constructor of the game's assembly and records each static field's value.</summary>
  public static void Capture()
  {
    if (s_starts != null) return;
    List<Start> starts = new List<Start>();
    foreach (Type type in GameTypes())
    {
      try { RuntimeHelpers.RunClassConstructor(type.TypeHandle); }
      catch (Exception) { continue; }
      foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
      {
        if (f.IsLiteral || f.IsInitOnly) continue;
        starts.Add(new Start { field = f, value = Copy(f.GetValue(null)) });
      }
    }
    s_starts = starts;
  }

  /// <summary>Every captured static field gets (a fresh copy of) its start value.</summary>
  public static void Restore()
  {
    if (s_starts == null) throw new InvalidOperationException("ProcessStatics.Capture was not called before the game ran.");
    foreach (Start s in s_starts) s.field.SetValue(null, Copy(s.value));
  }

  /// <summary>The non-generic types of Assembly-CSharp and the closed generic bases they derive from.</summary>
  static IEnumerable<Type> GameTypes()
  {
    HashSet<Type> types = new HashSet<Type>();
    Type[] all;
    try { all = typeof(Node).Assembly.GetTypes(); }
    catch (ReflectionTypeLoadException e) { all = Array.FindAll(e.Types, t => t != null); }
    foreach (Type t in all)
    {
      if (t.ContainsGenericParameters) continue;
      types.Add(t);
      for (Type b = t.BaseType; b != null && b.Assembly == t.Assembly; b = b.BaseType)
        if (!b.ContainsGenericParameters) types.Add(b);
    }
    return types;
  }

  /// <summary>
  /// Values stay; an array is copied; another object is made anew with its type's parameterless constructor
  /// (what the field initializers of these statics do: new List&lt;T&gt;(), new AStar() ...), keeping the comparer of
  /// a dictionary or set; without such a constructor it is copied field by field.
  /// </summary>
  static object Copy(object value)
  {
    if (value == null) return null;
    Type type = value.GetType();
    if (type.IsValueType || value is string || value is Delegate || value is UnityEngine.Object) return value;
    if (value is Array array) return array.Clone();
    PropertyInfo count = type.GetProperty("Count", BindingFlags.Instance | BindingFlags.Public);
    PropertyInfo comparer = type.GetProperty("Comparer", BindingFlags.Instance | BindingFlags.Public);
    if (count != null && count.PropertyType == typeof(int) && (int)count.GetValue(value) == 0 && comparer != null)
    {
      ConstructorInfo withComparer = type.GetConstructor(new[] { comparer.PropertyType });
      if (withComparer != null) return withComparer.Invoke(new[] { comparer.GetValue(value) });
    }
    bool empty = count == null || (count.PropertyType == typeof(int) && (int)count.GetValue(value) == 0);
    ConstructorInfo plain = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
    if (plain != null && empty) return plain.Invoke(null);
    MethodInfo clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic);
    return clone.Invoke(value, null);
  }
}
