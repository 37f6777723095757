/*
 * Asset data for one sprite region: its atlas, UV rectangle, size and flags.
 */
using UnityEngine;


public class SpriteUV : ScriptableObject
{
	public Atlas atlas;
	public bool solid;
	public bool transposed;
	public Rect uvs;
	public Vector2 size;
}
