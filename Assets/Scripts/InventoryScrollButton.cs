/*
 * Arrow button that scrolls the inventory by m_adjustment when released, and each frame picks its
 * raycast layer and its sprite from the GUI and inventory hidden flags and the hover state.
 */
using UnityEngine;

[AddComponentMenu("GUI/Inventory/Inventory Scroll Button")]
public class InventoryScrollButton : MonoBehaviour
{
    public int m_adjustment = 0; //Which direction

    public Sprite   m_sprite; //Which sprite to manage

    public SpriteUV m_regularUV;

    public SpriteUV m_hoverUV;

    //Layerswitching via hide feature:

    public bool Hidden { get; set; } //Quick way to hide the inventory arrows during screens n such.

    protected void OnInputUp()
    {
        InventoryItemTabManager.AdjustScrollTarget(m_adjustment);
    }

    protected void Update()
    {
        // Layer 2 is Unity's built-in Ignore Raycast layer, so the arrow stops taking input while
        // the GUI is not interactive or anything hides it.
        gameObject.layer = (!GameGUIManager.Interactive || Hidden || InventoryItemTabManager.Hidden) ? 2 : 0;

        if (Hidden || InventoryItemTabManager.Hidden || !GameGUIManager.Visible)
        {
            m_sprite.SetSpriteUV(null);
        }
        else if (HybridInput.LastHovered == gameObject && m_sprite.GetSpriteUV() != m_hoverUV)
        {
            m_sprite.SetSpriteUV(m_hoverUV);
        }
        else if (HybridInput.LastHovered != gameObject && m_sprite.GetSpriteUV() != m_regularUV)
        {
            m_sprite.SetSpriteUV(m_regularUV);
        }
    }
}
