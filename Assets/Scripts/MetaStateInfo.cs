using System;

// Everything you need to know for a single state:
// a name and some state variable checkers.
[Serializable]
public class MetaStateInfo
{
	public int id;
	public string name = string.Empty;
	public MetaState owner;
	public StateVariableChecker[] checks;
	
	public MetaStateInfo( MetaState owner )
	{
		name = string.Empty;
		// Starts with no checks, so a new state always passes its own test.
		checks = new StateVariableChecker[ 0 ];
		this.owner = owner;
	}
}
