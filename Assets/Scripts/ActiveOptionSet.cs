using System;

/// <summary>
/// An option set in the debug settings with a switch; only switched-on sets apply, and only
/// while OptionDebugSettings.UseDebugSettings is on.
/// </summary>
[Serializable]
public class ActiveOptionSet
{
  public bool m_active;
  public OptionSet m_set = new OptionSet();
}
