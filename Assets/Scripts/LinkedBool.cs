/// <summary>
/// Holds one bool per MetaState state, matched to that state through StateID.
/// </summary>
[System.Serializable]
public class LinkedBool : IMetaStateLinked
{
	public int msiID = 0;
	public bool val = false;
	
	public int StateID
	{
		get
		{
			return msiID;
		}
		set
		{
			msiID = value;
		}
	}
}
