/*
 * Wraps a Rect in a ScriptableObject so it can be kept as an asset; the conversion to Rect returns
 * a copy of the struct.
 */
using UnityEngine;

public class ScriptableRect : ScriptableObject
{
	public Rect m_rect;
	
	public float x { get { return m_rect.x; } set { m_rect.x = value; } }
	public float y { get { return m_rect.y; } set { m_rect.y = value; } }
	public float width { get { return m_rect.width; } set { m_rect.width = value; } }
	public float height { get { return m_rect.height; } set { m_rect.height = value; } }
	
	public static implicit operator Rect(ScriptableRect r)
	{
		return r.m_rect;
	}
}
