using System;

/// <summary>
/// A named list of option values, e.g. the options of a demo build. BuildLayerOptions holds the
/// sets of the build layer; OptionDebugSettings can switch sets on for testing.
/// </summary>
[Serializable]
public class OptionSet
{
  public string m_name = string.Empty;
  public OptionSetter[] m_setters = new OptionSetter[0];

  /// <summary>
  /// The setter this set has for the option, or null. With two for the same option the later
  /// one counts.
  /// </summary>
  public OptionSetter SetterFor(Option option)
  {
    if (null == option || null == m_setters) { return null; }

    for (int index = m_setters.Length - 1; index >= 0; --index)
    {
      OptionSetter setter = m_setters[index];
      if (null != setter && setter.Target == option) { return setter; }
    }
    return null;
  }
}
