/*
 * Data asset that SetStyle copies onto the popup: the backdrop sprite, the text and image
 * rectangle, and the continue-text offset.
 */
using UnityEngine;

public class PopupMessageStyle : ScriptableObject
{
	public SpriteUV m_backdropSpriteUV;
	
	public Rect m_textImageRect;
	
	public Vector3 m_continueSpriteOffset;
}
