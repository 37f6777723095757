using UnityEngine;

[AddComponentMenu("GUI/Inventory/Inventory Tab")]
public class InventoryTab : MonoBehaviour
{
	private static InventoryTab s_instance = null;

    public Sprite m_inventoryTabBackground;

	// How long it takes for a tooltip to fade in.
	public float m_tooltipFadeInTime;
	
	// How long it takes for a tooltip to fade out.
    public float m_tooltipFadeOutTime;
	
	// Tooltips will automatically deactivate after this long.
	public float m_touchScreenTooltipActiveTime;
	
	// The tooltip backing sprite.
    public Sprite m_tooltipBacking;
	
	// The tooltip text mesh.
	public PixelCorrectSpriteText m_tooltipTextMesh;
	
	// The item the tooltip represents.
	protected InventoryDisplayItem m_tooltipItem;
	
	// The alpha of the tooltip.
	protected float m_tooltipAlpha;
	
	// Has the tooltip currently been commanded to be active?
	protected bool m_tooltipActive;
	
	// How long the tooltip has been active.
	protected float m_tooltipTime;
	
    // The actual UV coordinates associated with the background sprite.
    protected SpriteUV m_inventoryTabBackgroundUV;

	// Sets a new tooltip, or null to hide it.
	public static void SetTooltip(InventoryDisplayItem item)
	{
		// Passing null hides the tooltip and clears its text; any item resets the auto-hide timer.
		s_instance.m_tooltipActive = (item != null);
		s_instance.m_tooltipItem = item;
		s_instance.m_tooltipTime = 0;
		s_instance.m_tooltipTextMesh.Text = item != null ? LocalText.Get(item.Item.m_name) : string.Empty;
	}

	protected void Awake()
	{
		if (s_instance != null) {
			Debug.LogWarning("Multiple instances of InventoryTab singleton.");
		} else {
			s_instance = this;
		}
		
        if(m_inventoryTabBackground)
		{
            m_inventoryTabBackgroundUV = m_inventoryTabBackground.GetSpriteUV();
        }
	}

	// MonoBehaviour message.
	protected void Update()
	{        
		if (m_tooltipActive && !InventoryDisplay.Hidden && GameGUIManager.Visible) {
			m_tooltipTime += Time.deltaTime;
			// After m_touchScreenTooltipActiveTime the tooltip turns inactive, and the next frames
			// fade it out.
			if (m_tooltipTime >= m_touchScreenTooltipActiveTime) {
				m_tooltipActive = false;
			}
			
			// Fade in.
			if (m_tooltipFadeInTime <= 0) {
				m_tooltipAlpha = 1;
			} else {
				m_tooltipAlpha = Mathf.Clamp01(m_tooltipAlpha + Time.deltaTime / m_tooltipFadeInTime);
			}
			
		} else {
			// A fade-out time of zero or less hides the tooltip at once instead of dividing by
			// zero.
			if (m_tooltipFadeOutTime <= 0) {
				m_tooltipAlpha = 0;
				SetTooltip(null);
			} else {
				// Fade out.
				m_tooltipAlpha = Mathf.Clamp01(m_tooltipAlpha - Time.deltaTime / m_tooltipFadeOutTime);
			}
			
			if (m_tooltipAlpha <= 0) {
				SetTooltip(null);
			}
		}

		Color color = m_tooltipTextMesh.renderer.material.color;
		color.a = m_tooltipAlpha;
		m_tooltipTextMesh.renderer.material.color = color;
		
		color = m_tooltipBacking.renderer.material.color;
		// The backing sprite is drawn at half the text's alpha.
		color.a = m_tooltipAlpha * 0.5f;
		m_tooltipBacking.renderer.material.color = color;
		
		if(m_inventoryTabBackground)
		{
			if(InventoryDisplay.Hidden || !GameGUIManager.Visible)
			{
				m_inventoryTabBackground.SetSpriteUV(null);
			}
			else
			{
                m_inventoryTabBackground.SetSpriteUV(m_inventoryTabBackgroundUV);	
			}
		}
	}
}
