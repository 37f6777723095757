/*
 * Four bridge part kinds; Empty comes first, so the default value 0 means Empty.
 */
#pragma warning disable 1591

public enum BridgePieceType
{
	Empty,
	ToothpickH,
	ToothpickV,
	Marshmallow
}
