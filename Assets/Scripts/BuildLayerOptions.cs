/*
 * Exposes the serialized array of option sets as a static property on the shared settings
 * instance.
 */
using UnityEngine;

public class BuildLayerOptions : BuildSettings<BuildLayerOptions>
{
  [SerializeField]
  protected OptionSet[] m_sets = new OptionSet[0];

  public static OptionSet[] OptionSets
  {
    get { return Instance.m_sets; }
  }
}
