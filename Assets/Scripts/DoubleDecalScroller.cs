/*
 * Scrolls three texture layers of this renderer's material, _MainTex, _Decal and _Decal2, each at
 * its own rate per second.
 */
using UnityEngine;

[AddComponentMenu("Effects/Double Decal Scroller")]
public class DoubleDecalScroller : MonoBehaviour
{
	public Vector2 m_bgScrollRate;
	public Vector2 m_middleScrollRate;
	public Vector2 m_topScrollRate;
	
	private Vector2 m_bgOffset;
	private Vector2 m_middleOffset;
	private Vector2 m_topOffset;
	
	private Material material;
	
	void Start()
	{
		// renderer.material gives this renderer its own material instance, so the scrolling does
		// not change other objects that share the asset.
		material = renderer.material;
		m_bgOffset = material.GetTextureOffset("_MainTex");
		m_middleOffset = material.GetTextureOffset("_Decal");
		m_topOffset = material.GetTextureOffset("_Decal2");
	}
	
	void Update()
	{
		m_bgOffset += m_bgScrollRate * Time.deltaTime;
		m_middleOffset += m_middleScrollRate * Time.deltaTime;
		m_topOffset += m_topScrollRate * Time.deltaTime;
		
		material.SetTextureOffset("_MainTex", m_bgOffset);
		material.SetTextureOffset("_Decal", m_middleOffset);
		material.SetTextureOffset("_Decal2", m_topOffset);
	}
}
