/*
 * A serializable per-state entry that names the soft cursor to push for a MetaState ID. The name
 * may be null.
 */
using System;
using UnityEngine;

[Serializable]
public class SoftCursorInfo : IMetaStateLinked 
{
    public int msiID;
    public string m_name;

    // IMetaStateLinked implementation    
    public int StateID { get { return msiID; } set { msiID = value; } }
    
    public string CursorName { get { return m_name; } }
}
