using UnityEngine;

/// <summary>
/// Random helpers on top of UnityEngine.Random.
/// </summary>
public static class Randomx
{
	/// <summary>
	/// A point spread evenly over the triangle abc. Two random edge weights whose sum passes 1 are
	/// folded back into the triangle.
	/// </summary>
	public static Vector3 PointInTriangle(Vector3 a, Vector3 b, Vector3 c)
	{
		float u = Random.Range(0.0f, 1.0f);
		float v = Random.Range(0.0f, 1.0f);
		if (u + v > 1.0f)
		{
			u = 1.0f - u;
			v = 1.0f - v;
		}
		return a + (b - a) * u + (c - a) * v;
	}
}
