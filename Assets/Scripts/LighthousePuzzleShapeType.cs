/*
 * Nine colour and shape pairs valued 1 to 9; 0, the default, names no member.
 */
#pragma warning disable 1591

public enum LighthousePuzzleShapeType
{
	PinkSquare = 1,
	PinkCircle = 2,
	PinkTriangle = 3,
	BlueSquare = 4,
	BlueCircle = 5,
	BlueTriangle = 6,
	GreenSquare = 7,
	GreenCircle = 8,
	GreenTriangle = 9
}
