using UnityEngine;

/// <summary>
/// The game is laid out for one normal screen of 1280 x 800. OnGUI code draws in normal screen
/// coordinates under AdjustedMatrix, which scales them evenly into the real Screen and centres
/// them, leaving bars where the aspects differ. The world uses one unit per normal pixel with the
/// origin in the middle of the screen (NormalWorld), as the sprites' pixel alignment expects.
/// </summary>
public static class Screenx
{
	// Data ----------------------------------------------------------------------

	private const float s_normalWidth = 1280.0f;
	private const float s_normalHeight = 800.0f;

	// Properties ----------------------------------------------------------------

	/// <summary>
	/// The normal screen in GUI coordinates: origin top left, y down.
	/// </summary>
	public static Rect NormalScreen
	{
		get { return new Rect(0.0f, 0.0f, s_normalWidth, s_normalHeight); }
	}

	/// <summary>
	/// The normal screen in world units, centred on the origin: x -640..640, y -400..400.
	/// </summary>
	public static Rect NormalWorld
	{
		get { return new Rect(-s_normalWidth / 2.0f, -s_normalHeight / 2.0f, s_normalWidth, s_normalHeight); }
	}

	/// <summary>
	/// Width over height of the normal screen (1.6).
	/// </summary>
	public static float NormalAspect
	{
		get { return s_normalWidth / s_normalHeight; }
	}

	/// <summary>
	/// Real pixels per normal pixel: the largest uniform scale at which the normal screen still fits.
	/// A screen with no size counts as the normal one.
	/// </summary>
	private static float Scale
	{
		get
		{
			if (Screen.width <= 0 || Screen.height <= 0)
			{
				return 1.0f;
			}
			return Mathf.Min(Screen.width / s_normalWidth, Screen.height / s_normalHeight);
		}
	}

	/// <summary>
	/// True when the scaled normal screen leaves bars of at least one pixel, i.e. the real
	/// screen's aspect is not the normal one (a 1024 x 768 screen shows the game 1024 x 640 with 64
	/// pixel bars above and below).
	/// </summary>
	public static bool ScreenLetterboxed
	{
		get
		{
			Vector2 bars = Bars;
			return bars.x >= 0.5f || bars.y >= 0.5f;
		}
	}

	/// <summary>
	/// GUI matrix from normal screen coordinates to the real screen, letterboxed.
	/// </summary>
	public static Matrix4x4 AdjustedMatrix
	{
		get
		{
			float scale = Scale;
			Vector2 bars = Bars;
			return Matrix4x4.TRS(new Vector3(bars.x, bars.y, 0.0f), Quaternion.identity, new Vector3(scale, scale, 1.0f));
		}
	}

	// Methods -------------------------------------------------------------------

	/// <summary>
	/// GUI matrix for drawing in the frame of a world transform: the origin is the transform's
	/// place on the normal screen, and one unit is one local unit of the transform, so GUI drawn
	/// this way follows the object as it moves and scales.
	/// </summary>
	public static Matrix4x4 LocalAdjustedMatrix(Transform t)
	{
		Vector2 origin = NormalScreenPoint(t);
		Vector2 scale = LocalScale(t);
		return AdjustedMatrix * Matrix4x4.TRS(new Vector3(origin.x, origin.y, 0.0f), Quaternion.identity, new Vector3(scale.x, scale.y, 1.0f));
	}

	/// <summary>
	/// The whole normal screen in the frame of LocalAdjustedMatrix(t), for the outer GUI area, so
	/// GUI in the transform's frame is clipped only by the screen edges.
	/// </summary>
	public static Rect GroupRect(Transform t)
	{
		Vector2 origin = NormalScreenPoint(t);
		Vector2 scale = LocalScale(t);
		return new Rect(-origin.x / scale.x, -origin.y / scale.y, s_normalWidth / scale.x, s_normalHeight / scale.y);
	}

	/// <summary>
	/// r, given relative to the transform (GUI axes, local units), as a rect inside GroupRect(t).
	/// </summary>
	public static Rect AdjustedRect(Transform t, Rect r)
	{
		Rect group = GroupRect(t);
		return new Rect(r.x - group.x, r.y - group.y, r.width, r.height);
	}

	/// <summary>
	/// Size of the bars on each side, in real pixels: half the space the scaled normal screen leaves.
	/// </summary>
	private static Vector2 Bars
	{
		get
		{
			if (Screen.width <= 0 || Screen.height <= 0)
			{
				return Vector2.zero;
			}
			float scale = Scale;
			return new Vector2((Screen.width - s_normalWidth * scale) / 2.0f, (Screen.height - s_normalHeight * scale) / 2.0f);
		}
	}

	/// <summary>
	/// Where a transform's world position lies on the normal screen (GUI coordinates).
	/// </summary>
	private static Vector2 NormalScreenPoint(Transform t)
	{
		Vector3 position = t.position;
		Rect world = NormalWorld;
		return new Vector2(position.x - world.x, world.yMax - position.y);
	}

	/// <summary>
	/// The transform's world scale in x and y, kept away from zero so it can be divided by.
	/// </summary>
	private static Vector2 LocalScale(Transform t)
	{
		Vector3 scale = t.lossyScale;
		return new Vector2(Mathf.Max(Mathf.Abs(scale.x), 0.0001f), Mathf.Max(Mathf.Abs(scale.y), 0.0001f));
	}
}
