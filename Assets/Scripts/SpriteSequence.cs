/*
 * Asset pairing animation frame regions with optional per-frame offsets.
 */
using UnityEngine;

public class SpriteSequence : ScriptableObject
{
    public SpriteUV[] sprites;
    public Vector2[] offsets;
}
