/*
 * Switches the inventory to m_mode when pressed, and fades a background and a text highlight in on
 * hover and out otherwise, without checking any puzzle or GUI state.
 */
using UnityEngine;

public class InventorySelectButton : MonoBehaviour
{
    public InventoryItemTabManager.MANAGER_MODE m_mode;
    [SerializeField] protected Renderer[] m_renderer = null;
    [SerializeField] protected Renderer[] m_textRenderer = null;
    [SerializeField] protected float m_heatSpeed = 4.0f;
    [SerializeField] protected float m_coolSpeed = 2.0f;
	// Use this for initialization
	void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (HybridInput.LastHovered == this.gameObject)
        {
            //Current mouse over button
            for (int i = 0; i < m_renderer.Length; i++)
            {
                m_renderer[i].enabled = true;
                Color newColor = m_renderer[i].material.color;
                // Background alpha caps at 0.5 while text caps at 1 and changes twice as fast, so
                // both finish together: with a heat speed of 4 each takes 0.125 s to fill, and
                // with a cool speed of 2 each takes 0.25 s to clear.
                newColor.a = Mathf.Min(0.5f, newColor.a + m_heatSpeed * Time.deltaTime);
                m_renderer[i].material.color = newColor;
            }
            for (int i = 0; i < m_textRenderer.Length; i++)
            {
                m_textRenderer[i].enabled = true;
                Color newColor = m_textRenderer[i].material.color;
                newColor.a = Mathf.Min(1f, newColor.a + m_heatSpeed * 2f * Time.deltaTime);
                m_textRenderer[i].material.color = newColor;
            }
        }
        else
        {
            for (int i = 0; i < m_renderer.Length; i++)
            {
                Color newColor = m_renderer[i].material.color;
                newColor.a = Mathf.Max(0f, newColor.a - m_coolSpeed * Time.deltaTime);
                m_renderer[i].material.color = newColor;
                // Renderers are disabled once fully transparent and re-enabled in the hover branch
                // before their alpha rises again.
                if (newColor.a == 0f)
                {
                    m_renderer[i].enabled = false;
                }
            }
            for (int i = 0; i < m_textRenderer.Length; i++)
            {
                Color newColor = m_textRenderer[i].material.color;
                newColor.a = Mathf.Max(0f, newColor.a - m_coolSpeed * 2f * Time.deltaTime);
                m_textRenderer[i].material.color = newColor;
                if (newColor.a == 0f)
                {
                    m_textRenderer[i].enabled = false;
                }
            }
        }
    }

    public void OnInputDown()
    {
        InventoryItemTabManager.SetInventoryMode(m_mode);
    }
}
