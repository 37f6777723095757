/*
 * Holds a debug switch and a list of active option sets, each exposed as a static read-only
 * property on the shared settings instance.
 */
using UnityEngine;

public class OptionDebugSettings : BuildSettings<OptionDebugSettings>
{
  [SerializeField]
  protected bool m_useDebug;
  [SerializeField]
  protected ActiveOptionSet[] m_activeSets = new ActiveOptionSet[0];

  public static bool UseDebugSettings
  {
    get { return Instance.m_useDebug; }
  }

  public static ActiveOptionSet[] ActiveSets
  {
    get { return Instance.m_activeSets; }
  }
}
