/*
 * Turns a subtree of components on or off according to boolean options; the controller is enabled
 * only when every OptionChecker passes. On Start it subscribes to each checker's option, collects
 * IOptionControlled components from its own object and from descendants not under another
 * controller, and evaluates once. Later option changes re-evaluate, and the collected components
 * are told only when the enabled state flips. OnDestroy unsubscribes again.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class OptionChecker
{
  public OptionBool m_bool;

  public OptionChecker() { }

  public OptionChecker(OptionBool opBool)
  {
    m_bool = opBool;
  }

  public bool Check()
  {
    // A checker without an option counts as failing, which disables the whole controller.
    if (null != m_bool) { return m_bool.Value; }
    return false;
  }

  public Option Relevant()
  {
    if (null != m_bool ) { return m_bool; }
    return null;
  }

  public void DrawInspector()
  {
    GUILayout.BeginHorizontal();

    if (null == Relevant())
    {
      GUILayout.Label("MISSING");
    }
    else
    {
      GUILayout.Label(Relevant().name);
    }

    GUILayout.EndHorizontal();
  }
}

[AddComponentMenu("Game Building/Option Controlled")]
public class OptionControlled : MonoBehaviour, IOptionListener
{
  public OptionChecker[] m_checkers = new OptionChecker[0];

  protected List<IOptionControlled> m_controlled;

  public static OptionControlled FindController(Transform t)
  {
    // Traverse up the transform hierarchy until we find a controller.
    // Can return null if there is no controller.
    for ( ; t != null; t = t.parent)
    {
      OptionControlled controller = t.GetComponent<OptionControlled>();

      if (controller) { return controller; }
    }

    return null;
  }

  public bool Enabled { get; protected set; }

  public void OnOptionChange()
  {
    bool wasEnabled = Enabled;

    // TrueForAll on an empty array is true, so a controller with no checkers is enabled.
    Enabled = Array.TrueForAll(m_checkers, x => { return x.Check(); });

    // Enabled starts false, so Start's first evaluation notifies the components only when it turns
    // true.
    if (Enabled != wasEnabled)
    {
      foreach(IOptionControlled controlled in m_controlled)
      {
        controlled.OnOptionChange();
      }
    }
  }

  protected void Start()
  {
    for (int index = 0; index < m_checkers.Length; ++index)
    {
      OptionManager.Subscribe(m_checkers[index].Relevant(), this);
    }

    FindControlled();
    OnOptionChange();
  }

  protected virtual void OnDestroy()
  {
    for (int index = 0; index < m_checkers.Length; ++index)
    {
      OptionManager.Unsubscribe(m_checkers[index].Relevant(), this);
    }
  }

  protected void FindControlled()
  {
    m_controlled = new List<IOptionControlled>();
    FindControlledObjects(transform);
  }

  protected void FindControlledObjects(Transform t)
  {
    // Do not search subtrees that are also controlled.
    OptionControlled controller = t.GetComponent<OptionControlled>();

    // The search stops at nested controllers and their descendants, so each component answers to
    // the nearest controller above it.
    if (controller && controller != this) { return; }

    Component[] components = t.GetComponents<Component>();

    foreach (Component component in components)
    {
      if ( component is IOptionControlled)
      {
        m_controlled.Add(component as IOptionControlled);
      }
    }

    // Recurse on the children of object.
    foreach (Transform child in t)
    {
      FindControlledObjects(child);
    }
  }
}
