/*
 * Holds a fan's points, with the first as the centre, and orders the others by angle around it,
 * either as a sorted copy or in place.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class TriangleFan
{
	public Vector2[] points = new Vector2[0];
	
	public Vector2[] SortedPoints
	{
		get
		{
			Vector2[] pts = new Vector2[points.Length - 1];
			Array.Copy(points, 1, pts, 0, pts.Length);
			// Atan2(x, y) measures from straight up towards +x, so points run clockwise starting
			// below the centre: left (-1, 0) sorts before up (0, 1), which sorts before right (1,
			// 0).
			Array.Sort<Vector2>(pts, delegate(Vector2 a, Vector2 b) {
	        	a -= points[0];
	        	b -= points[0];
	        	return Mathf.Atan2(a.x, a.y).CompareTo(Mathf.Atan2(b.x, b.y));
			});
			
			return pts;
		}
	}
	
	public void SortPoints()
	{
		Array.Sort<Vector2>(points, 1, points.Length - 1, new RadialSorter(points[0]));
	}
	
	public class RadialSorter : Comparer<Vector2>
	{
		private Vector2 centre;
		public RadialSorter(Vector2 centre)
			{ this.centre = centre; }
	 
	    public override int Compare(Vector2 a, Vector2 b)
		{
	        a -= centre;
	        b -= centre;
	        return Mathf.Atan2(a.x, a.y).CompareTo(Mathf.Atan2(b.x, b.y));
	    }
	}
	
	public int AddPoint(Vector2 position)
	{
		Array.Resize(ref points, points.Length + 1);
		int index = points.Length - 1;
		points[index] = position;
		return index;
	}
	
	public void RemovePoint(int index)
	{
		points = points.RemoveAt(index);
	}
	
	public Mesh ToMesh()
	{
		return null;
	}
}
