using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the listeners of each option and decides which setter gives an option its value.
/// Setters come in option sets, by layer: the build layer's sets (BuildLayerOptions) and, while
/// OptionDebugSettings.UseDebugSettings is on, the debug sets that are switched on, which outrank
/// the build layer. Within a layer a later set outranks an earlier one. The first subscription or
/// setter lookup applies every set once, so an option holds the value its settings give from then
/// on; an option that no set names keeps its own value.
/// </summary>
public static class OptionManager
{
  // Data ----------------------------------------------------------------------

  private static Dictionary<Option, List<IOptionListener>> s_listeners = new Dictionary<Option, List<IOptionListener>>();

  private static bool s_settingsApplied;

  // Methods -------------------------------------------------------------------

  /// <summary>
  /// The listener's OnOptionChange is called whenever the option's value changes. A null option
  /// (an OptionChecker without one) is ignored.
  /// </summary>
  public static void Subscribe(Option option, IOptionListener listener)
  {
    ApplySettings();

    if (null == option || null == listener) { return; }

    List<IOptionListener> listeners;
    if (!s_listeners.TryGetValue(option, out listeners))
    {
      listeners = new List<IOptionListener>();
      s_listeners.Add(option, listeners);
    }

    if (!listeners.Contains(listener)) { listeners.Add(listener); }
  }

  public static void Unsubscribe(Option option, IOptionListener listener)
  {
    if (null == option || null == listener) { return; }

    List<IOptionListener> listeners;
    if (s_listeners.TryGetValue(option, out listeners))
    {
      listeners.Remove(listener);
    }
  }

  /// <summary>
  /// Calls OnOptionChange on every listener of the option, in the order they subscribed.
  /// Listeners that were destroyed without unsubscribing are dropped.
  /// </summary>
  public static void NotifySubscribers(Option option)
  {
    if (null == option) { return; }

    List<IOptionListener> listeners;
    if (!s_listeners.TryGetValue(option, out listeners)) { return; }

    // A copy, because a listener may subscribe or unsubscribe while it is told.
    foreach (IOptionListener listener in listeners.ToArray())
    {
      Object unityObject = listener as Object;
      if (listener is Object && unityObject == null)
      {
        listeners.Remove(listener);
        continue;
      }

      listener.OnOptionChange();
    }
  }

  /// <summary>
  /// The setter of the highest-ranking set that names the option, or null when no set does.
  /// </summary>
  public static OptionSetter GetPrioritySetter(Option option)
  {
    ApplySettings();

    if (null == option) { return null; }

    foreach (OptionSet set in SetsByPriority())
    {
      OptionSetter setter = set.SetterFor(option);
      if (null != setter) { return setter; }
    }
    return null;
  }

  /// <summary>
  /// The sets in force, highest rank first: switched-on debug sets (when debug settings are in
  /// use), then the build layer's sets, each list from its last entry to its first.
  /// </summary>
  private static List<OptionSet> SetsByPriority()
  {
    List<OptionSet> sets = new List<OptionSet>();

    if (OptionDebugSettings.UseDebugSettings)
    {
      ActiveOptionSet[] debugSets = OptionDebugSettings.ActiveSets;
      if (null != debugSets)
      {
        for (int index = debugSets.Length - 1; index >= 0; --index)
        {
          ActiveOptionSet active = debugSets[index];
          if (null != active && active.m_active && null != active.m_set) { sets.Add(active.m_set); }
        }
      }
    }

    OptionSet[] buildSets = BuildLayerOptions.OptionSets;
    if (null != buildSets)
    {
      for (int index = buildSets.Length - 1; index >= 0; --index)
      {
        if (null != buildSets[index]) { sets.Add(buildSets[index]); }
      }
    }

    return sets;
  }

  /// <summary>
  /// Runs once: every option named by a set in force takes the value of its highest-ranking
  /// setter (Option.ReEvaluate).
  /// </summary>
  private static void ApplySettings()
  {
    if (s_settingsApplied) { return; }
    s_settingsApplied = true;

    List<Option> options = new List<Option>();
    foreach (OptionSet set in SetsByPriority())
    {
      if (null == set.m_setters) { continue; }

      foreach (OptionSetter setter in set.m_setters)
      {
        if (null != setter && null != setter.Target && !options.Contains(setter.Target))
        {
          options.Add(setter.Target);
        }
      }
    }

    foreach (Option option in options)
    {
      option.ReEvaluate();
    }
  }
}
