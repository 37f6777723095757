/*
 * Button that asks the lockbox puzzle to check its dials when pressed, and fades a highlight in
 * while hovered. Both the press and the highlight require the parent puzzle to be active, but
 * neither consults a busy state.
 */
using UnityEngine;

public class LockboxUnlock : MonoBehaviour
{
    //parent puzzle we belong to
    [SerializeField]LockboxParentPuzzle m_parentPuzzle = null;

    [SerializeField]protected Renderer[] m_renderer = null;
    [SerializeField]protected float m_heatSpeed = 4.0f;
    [SerializeField]protected float m_coolSpeed = 2.0f;
    [SerializeField]protected Color m_overrideColour = new Color(0.5f, 0.5f, 0.5f, 0.5f);

	// Use this for initialization
	protected void Start ()
    {

    }

    public void OnInputDown()
    {
        if (!m_parentPuzzle.Active)
            return;

        // A failed check leaves the puzzle active, so the button can be pressed again after the
        // dials change.
        m_parentPuzzle.CheckWin();
    }

    // Update is called once per frame
    protected void Update()
    {
        if (m_parentPuzzle.Active && HybridInput.LastHovered == this.gameObject)
        {
            //Current mouse over button
            for (int i = 0; i < m_renderer.Length; i++)
            {
                m_renderer[i].enabled = true;
                Color newColor = m_renderer[i].material.color;
                newColor.a = Mathf.Min(m_overrideColour.a, newColor.a + m_heatSpeed * Time.deltaTime);
                m_renderer[i].material.color = newColor;
            }
        }
        else
        {
            for (int i = 0; i < m_renderer.Length; i++)
            {
                Color newColor = m_renderer[i].material.color;
                newColor.a = Mathf.Max(0f, newColor.a - m_coolSpeed * Time.deltaTime);
                m_renderer[i].material.color = newColor;
                // Alpha falls at m_coolSpeed per second, so from 0.5 with the default 2 the
                // renderer is disabled after 0.25 s.
                if (newColor.a == 0f)
                {
                    m_renderer[i].enabled = false;
                }
            }
        }
    }
}
