using UnityEngine;

/// <summary>
/// Easing curves and small geometry helpers. Each interpolation takes a progress value from 0 to 1
/// and gives start at 0 and end at 1.
/// </summary>
public static class Mathfx
{
	/// <summary>
	/// Springy ease: rushes past the end, swings back and settles on it. Values outside 0..1 are
	/// clamped. The overshoot peaks at about a quarter of the distance, a third of the way in.
	/// </summary>
	public static float Berp(float start, float end, float value)
	{
		value = Mathf.Clamp01(value);
		float rest = 1.0f - value;
		float t = 1.0f - rest * rest * rest * Mathf.Cos(value * Mathf.PI * 2.5f);
		return start + (end - start) * t;
	}

	/// <summary>
	/// Ease out along a quarter sine: fast at first, slowing to a stop at the end.
	/// </summary>
	public static float Sinerp(float start, float end, float value)
	{
		return Mathf.Lerp(start, end, Mathf.Sin(value * Mathf.PI * 0.5f));
	}

	/// <summary>
	/// Cosine ease in and out with the value clamped to 0..1: slow at both ends, e.g. 0.5 gives
	/// the midpoint and 0.25 about 15 % of the way.
	/// </summary>
	public static float Cerp01(float start, float end, float value)
	{
		value = Mathf.Clamp01(value);
		return start + (end - start) * (1.0f - Mathf.Cos(value * Mathf.PI)) * 0.5f;
	}

	/// <summary>
	/// A point on an arc from start to end at progress t (0..1). The path bows sideways (in the
	/// x/y plane, to the left of the direction of travel) by swing times the distance, scaled by
	/// sin(t * pi), so it leaves start and reaches end exactly. Callers shrink swing as t grows.
	/// </summary>
	public static Vector3 Swing(Vector3 start, Vector3 end, float swing, float t)
	{
		Vector3 point = Vector3.Lerp(start, end, t);
		Vector3 side = new Vector3(-(end.y - start.y), end.x - start.x, 0.0f);
		return point + side * (swing * Mathf.Sin(t * Mathf.PI));
	}

	/// <summary>
	/// Area of the triangle abc: half the length of the cross product of two edges.
	/// </summary>
	public static float TriangleArea(Vector3 a, Vector3 b, Vector3 c)
	{
		Vector3 u = b - a;
		Vector3 v = c - a;
		float x = u.y * v.z - u.z * v.y;
		float y = u.z * v.x - u.x * v.z;
		float z = u.x * v.y - u.y * v.x;
		return 0.5f * Mathf.Sqrt(x * x + y * y + z * z);
	}
}
