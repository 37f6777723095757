/*
 * Six bridge piece IDs valued 0 to 5, and each value has a second, descriptive name that shares
 * its number.
 */
#pragma warning disable 1591

public enum BridgePieceID
{
	BridgePiece1 = 0,
	BridgePiece2 = 1,
	BridgePiece3 = 2,
	BridgePiece4 = 3,
	BridgePiece5 = 4,
	BridgePiece6 = 5,
	MarshmallowWithToothpicks = 0,
	VerticalTwoToothpicksOneMarshMallow = 1,
	CornerToothpicksOneMarshmallow = 2,
	UpsideDownT = 3,
	TPlus = 4,
	MirroredL = 5
}
