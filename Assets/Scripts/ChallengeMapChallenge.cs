using System.Xml;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Implements IComparer so that any instance can serve as the sorter in SortChallenges.
/// </summary>
[XmlType("challenge")]
public class ChallengeMapChallenge : IComparer<ChallengeMapChallenge>
{
    #region Fields
    #region Read From File
    [XmlAttribute("name")]
    public string name;                             //Unique Challenge Name (used to find challenge)

    [XmlAttribute("priority")]
    public int priority = 0;                        //Order the challenges should be chosen in (lowest first)

    [XmlArray("metastates"), XmlArrayItem("metastate")]
    public List<ChallengeMapState> m_metastates;    //Meta States

    #endregion
    #region Internal Data

    private bool m_sortedHints = false;             //Have the active hints attached to this challenge been sorted ( (optomization) )

    #endregion
    #endregion
    #region Properties

    /// <summary>
    /// Is the challenge active (selectable) or not (locked off)
    /// </summary>
    [XmlIgnore]
    public bool ChallengeIsActive
    {
        // With no metastates the challenge is active. Otherwise the highest-index enabled
        // metastate is found, and any disabled metastate below it moves the choice to the entry
        // just under that one. Example: [A enabled, B disabled, C enabled] gives A.active. The
        // result is false when no metastate is enabled, or when the first one is disabled.
        get
        {
            if (m_metastates.Count == 0)
            {   //No Metastates - so this challenge is active by default
                return true;
            }
            for (int metastateIndex = m_metastates.Count - 1; metastateIndex >= 0; metastateIndex--)
            {   //Starting from the highest metastate index, evaulate all metastates - until the first one that is active
                if (m_metastates[metastateIndex].Enabled)
                {   //This metastate's parent metastates are all enabled - return it's state (Active / Disabled).

                    // The loop keeps running after metastateIndex moves. So the lowest disabled
                    // parent decides the final index.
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
    #region Methods
    #region compare

    /// <summary>
    /// Used for sorting challenges (in order of priority)
    /// </summary>
    /// <param name="a">Point a</param>
    /// <param name="b">Point b</param>
    /// <returns>Compare results</returns>
    public int Compare(ChallengeMapChallenge a, ChallengeMapChallenge b)
    {
        return System.Collections.Comparer.Default.Compare(a.priority, b.priority);
    }


    #endregion//Compare
    #endregion
}
