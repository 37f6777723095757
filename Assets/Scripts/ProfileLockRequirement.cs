#pragma warning disable 1591

/// <summary>
/// How does this RoomEntrance need to be unlocked?
/// </summary>
/// 
public enum ProfileLockRequirement
{
	/// <summary>
	/// Doesn't need unlocking, is open from the beginning.
	/// </summary>
	None,
	
	/// <summary>
	/// A ProfileLock needs to exist in the current profile _and_ state ids to unlock this entrance.  
	/// </summary>
	Requires,
	
	/// <summary>
	/// A ProfileLock needs to exist in the current profile _and_ state ids to unlock this entrance.  Also, the ProfileLock is removed on unlock.
	/// </summary>
	Consumes
}
