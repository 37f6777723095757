/*
 * The base option re-runs its highest-priority setter on request, and the boolean option tells the
 * manager's subscribers only when its value actually changes.
 */
using UnityEngine;

public abstract class Option : ScriptableObject
{
  protected Option() { }

  public void ReEvaluate()
  {
    OptionSetter setter = OptionManager.GetPrioritySetter(this);

    if (setter != null)
    {
      setter.Go();
    }
  }
}

public class OptionBool : Option
{
  protected bool m_value;

  public bool Value
  {
    get { return m_value; }
    set
    {
      bool oldValue = m_value;
      m_value = value;
      if (oldValue != value) { OptionManager.NotifySubscribers(this); }
    }
  }
}
