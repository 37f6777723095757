/*
 * Actions that can be rewound; the flag tells whether the action was skipped.
 */
#pragma warning disable 1591

public interface IRewindableAction
{
	void Rewind(bool skipped);
}
