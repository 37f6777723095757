/*
 * Input participant exposing a priority, whether it wants input, and a boolean input-up handler.
 */
#pragma warning disable 1591

public interface IManagedInput
{
	int Priority
	{
		get;
	}
	#region IManagedInput Members
	bool WantsInput
	{
		get;
	}
	bool OnManagedInputUp();
	#endregion
}
