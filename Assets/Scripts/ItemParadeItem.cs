using UnityEngine;

[AddComponentMenu("GUI/Inventory/Item Parade Item")]
public class ItemParadeItem : MonoBehaviour
{
    public InventoryItem m_item;
    public Sprite   m_sprite;
    public StateBool  m_stateVariable; // If we don't want the state variable to automatically be set to true, this will be null
    protected bool    m_collected        = false;

    /// <summary>
    /// Guarded so that repeated clicks cannot add an item twice or over-count the parade.
    /// </summary>
    public void Collect()
    {
        if (!m_collected)
        {
            m_collected = true;

            SpriteUV spriteUV = m_sprite.GetSpriteUV();
            SpriteMaterial mat = m_sprite.SpriteMaterial;

            // The state variable is optional; when it is null nothing is set here.
            if (m_stateVariable != null)
            {
                m_stateVariable.Value    = true;
            }

            // A null item means a journal entry, which flies to the book instead of the inventory.
            if (m_item != null)
            {
                InventoryDisplay.AnimateItemAcquisition(m_item, m_sprite.transform, spriteUV, mat, m_stateVariable);
            }
            else
            {
                BookButton.CollectJournalItem(m_sprite.transform, spriteUV, mat);
            }

            ItemParade.PickedUpItem();
            this.renderer.enabled = false;
        }
    }
}
