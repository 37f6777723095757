using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A Path on a node in the Map
/// </summary>
[XmlType("path")]
public class ChallengeMapPath
{
    #region Fields
    #region Read From File
    [XmlAttribute("name")]
    public string name;                             //Name of the node this path leads to

    [XmlArray("metastates"), XmlArrayItem("metastate")]
    public List<ChallengeMapState> m_metastates;    //Meta States

    #endregion
    #endregion
    #region Properties

    /// <summary>
    /// Is the path open (traversable) or not (locked off)
    /// </summary>
    [XmlIgnore]
    public bool PathIsOpen
    {
        // Same rule as ChallengeIsActive. No metastates means open. Example: [A enabled, B
        // disabled, C enabled] returns A.active.
        get
        {
            if (m_metastates.Count == 0)
            {   //No Metastates - so this path is open by default
                return true;
            }
            for (int metastateIndex = m_metastates.Count - 1; metastateIndex >= 0; metastateIndex--)
            {   //Starting from the highest metastate index, evaulate all metastates - until the first one that is active
                if (m_metastates[metastateIndex].Enabled)
                {   //This metastate's parent metastates are all enabled - return it's state (Active / Disabled).

                    for (int localMetastateindex = metastateIndex - 1; localMetastateindex >= 0; localMetastateindex--)
                    {   //Before we look at this metastate we should make sure that it's local metastate parents are all enabled
                        if (!m_metastates[localMetastateindex].Enabled)
                        {   //Local Metastate parent isn't enabled - just set the metastate index + this parent's index (which will be both enabled and disabled)
                            metastateIndex = localMetastateindex - 1;
                        }
                        else
                        {
                        }
                    }
                    return metastateIndex >= 0 && m_metastates[metastateIndex].active;
                }
            }
            return false;
        }
    }
    #endregion
}
