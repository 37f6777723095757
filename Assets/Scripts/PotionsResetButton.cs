/*
 * Reset button for the mixing tray. It stays hidden and unclickable until the puzzle calls
 * ActivateButton when a bottle reaches the tray, and DeactivateButton hides it again once the
 * bottle returns. A press shows the down sprite, and the release restores the normal sprite and
 * clears the mixing bottle's colour through HandleReset. Update shows the hover sprite only while
 * hovered and not pressed. It also cancels the pressed look when the pointer leaves.
 */
using UnityEngine;

public class PotionsResetButton : MonoBehaviour
{
	[SerializeField] private Sprite m_normalButton;
	[SerializeField] private Sprite m_downButton;
	[SerializeField] private Sprite m_hoverButton;
	[SerializeField] private PixelCorrectSpriteText m_spriteText;

	private PotionsPuzzle m_puzzle;

	public void Init(PotionsPuzzle puzzle)
	{
		m_puzzle = puzzle;

		DeactivateButton();
	}

	public void ActivateButton()
	{
		m_normalButton.renderer.enabled = true;
		m_downButton.renderer.enabled = false;
		m_hoverButton.renderer.enabled = false;
		m_spriteText.renderer.enabled = true;
		collider.enabled = true;
	}

	public void DeactivateButton()
	{
		m_normalButton.renderer.enabled = false;
		m_downButton.renderer.enabled = false;
		m_hoverButton.renderer.enabled = false;
		m_spriteText.renderer.enabled = false;
		collider.enabled = false;
	}

	private void Start()
	{
		m_normalButton.renderer.enabled = true;
		m_downButton.renderer.enabled = m_hoverButton.renderer.enabled = false;
	}

	private void Update()
	{
		m_hoverButton.renderer.enabled = ((HybridInput.LastHovered == gameObject) && !m_downButton.renderer.enabled);
		if (m_downButton.renderer.enabled && (HybridInput.LastHovered != gameObject))
		{
			m_normalButton.renderer.enabled = true;
			m_downButton.renderer.enabled = false;
		}
	}

	private void OnInputDown()
	{
		m_normalButton.renderer.enabled = false;
		m_downButton.renderer.enabled = true;
	}

	private void OnInputUp()
	{
		m_normalButton.renderer.enabled = true;
		m_downButton.renderer.enabled = false;

		m_puzzle.HandleReset();
	}
}
