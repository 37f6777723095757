/*
 * A single OnStateChange callback for state change listeners.
 */
#pragma warning disable 1591

public interface IStateListener
{
	void OnStateChange();
}
