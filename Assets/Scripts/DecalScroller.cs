/*
 * Scrolls the base texture and the decal layer of this renderer's material, each at its own rate
 * per second.
 */
using UnityEngine;

[AddComponentMenu("Effects/Decal Scroller")]
public class DecalScroller : MonoBehaviour
{
	public Vector2 m_bgScrollRate;
	public Vector2 m_decalScrollRate;
	
	private Vector2 m_bgOffset;
	private Vector2 m_decalOffset;
	
	private Material material;
	
	void Start()
	{
		material = renderer.material;
		m_bgOffset = material.GetTextureOffset("_MainTex");
		m_decalOffset = material.GetTextureOffset("_Decal");
	}
	
	void Update()
	{
		m_bgOffset += m_bgScrollRate * Time.deltaTime;
		// C# keeps the sign, so each offset stays within (-1, 1); for example, 0.9 plus 0.2
		// becomes 0.1.
		m_bgOffset.x %= 1f;
		m_bgOffset.y %= 1f;
		material.SetTextureOffset("_MainTex", m_bgOffset);
		
		m_decalOffset += m_decalScrollRate * Time.deltaTime;
		m_decalOffset.x %= 1f;
		m_decalOffset.y %= 1f;
		material.SetTextureOffset("_Decal", m_decalOffset);
	}
}
