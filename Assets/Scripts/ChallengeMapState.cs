using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A Challenge or path metastate
/// </summary>
[XmlType("metastate")]
public class ChallengeMapState
{
    #region Fields
    #region Read From File
    [XmlAttribute("index")]
    public int index;       //Metastate Index (lower means more important / parents before children - # not required for traversals)
    
    [XmlAttribute("active")]
    public bool active;     //Is this challenge / path active?

    [XmlArray("statevars"), XmlArrayItem("statevar")]
    public List<string> m_statevarsnames;
    #endregion
    #region Internal Data
    [XmlIgnore]
    public List<StateVariableChecker> m_statevars;  //Actual state variables
    #endregion
    #endregion
    #region Properties
    /// <summary>
    /// Any and all needed public state variables updated
    /// </summary>
    [XmlIgnore]
    public bool Enabled
    {
        // Names are resolved into checkers lazily, and rebuilt whenever the counts differ. Every
        // variable must be a StateBool. An empty name list counts as enabled. Every checker must
        // pass.
        get
        {
            if (m_statevars == null)
            {
                m_statevars = new List<StateVariableChecker>();
            }
            if (m_statevarsnames.Count != m_statevars.Count)
            {
                m_statevars.Clear();
                for (int index = 0; index < m_statevarsnames.Count; index++)
                {
                    StateBool variable = (StateBool)StateManager.FindVariable(m_statevarsnames[index]);
                    m_statevars.Add(new StateVariableChecker(variable));
                }
            }
            for (int index = 0; index < m_statevars.Count; index++)
            {
                if (!m_statevars[index].Check())
                {
                    return false;
                }
            }
            return true;
        }
    }
    #endregion
}
