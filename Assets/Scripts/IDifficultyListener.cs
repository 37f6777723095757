/*
 * A single DifficultyChanged callback for objects that react to difficulty changes.
 */
#pragma warning disable 1591

public interface IDifficultyListener
{
	void DifficultyChanged();
}
