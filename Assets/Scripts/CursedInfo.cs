// describes behavior when a metastate variable is set
[System.Serializable]
public class CursedInfo : IMetaStateLinked
{
	/// <summary>
	/// Id linking this entry to its meta state.
	/// </summary>
	public int msiID;
    public bool m_isCursed;
	
	public int StateID
	{
		get{ return msiID; }
		set{ msiID = value; }
	}

    public bool IsCursed
    {
        get { return m_isCursed; }
    }
}
