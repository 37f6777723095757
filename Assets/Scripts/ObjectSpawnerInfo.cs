/*
 * A serializable per-state entry that pairs a MetaState ID with the prefab to instantiate while
 * that state is active. A null prefab means nothing is spawned.
 */
using System;
using UnityEngine;

[Serializable]
public class ObjectSpawnerInfo : IMetaStateLinked 
{
    public int msiID;
    public GameObject m_objectToSpawn;

    // IMetaStateLinked implementation    
    public int StateID { get { return msiID; } set { msiID = value; } }

    // ObjectSpawnerInfo accessors
    public GameObject ObjectToSpawn { get { return m_objectToSpawn; } }
}
