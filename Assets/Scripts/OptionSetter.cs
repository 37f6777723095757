using System;

/// <summary>
/// One entry of an option set: the value it gives one option.
/// </summary>
[Serializable]
public class OptionSetter
{
  public OptionBool m_option;
  public bool m_value;

  public Option Target
  {
    get { return m_option; }
  }

  /// <summary>
  /// Gives the option this setter's value; its listeners hear of it only if the value changes.
  /// </summary>
  public void Go()
  {
    if (null != m_option) { m_option.Value = m_value; }
  }
}
