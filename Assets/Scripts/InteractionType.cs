/*
 * Interaction kinds: four moves, then inspect, pick up, dialog, info, interact and puzzle.
 */
#pragma warning disable 1591

public enum InteractionType
{
	MoveUp,
	MoveDown,
	MoveLeft,
	MoveRight,
	Inspect,
	PickUp,
	Dialog,
	Info,
	Interact,
	Puzzle
}
