/*
 * A colour button for the potions puzzle. A selector linked to a bottle stays off, with its
 * disabled sprite shown and its collider off, until that bottle is complete. BottlePlaced checks
 * again after each bottle returns and pulses the hover sprite the first time the selector turns
 * on. A release while the puzzle can be active pours this colour, plays the pour sound and flashes
 * the light twice. Update shows the hover sprite while this object is hovered, except during a
 * pulse.
 */
using UnityEngine;
using System.Collections;

public class PotionsColorSelector : MonoBehaviour
{
	[SerializeField] private int m_colorIndex;
	[SerializeField] private PotionsBottle m_associatedBottle;
	[SerializeField] private Sprite m_hoverSprite;
	[SerializeField] private Sprite m_disabledSprite;
	[SerializeField] private Sprite m_lightSprite;

	public AudioClip PourClip;

	private PotionsPuzzle m_puzzle;
	private bool m_bPulsing;

	public void Init(PotionsPuzzle puzzle)
	{
		m_puzzle = puzzle;

		// A selector without a linked bottle stays enabled from the start.
		if ((m_associatedBottle != null) && !m_associatedBottle.IsComplete())
		{
			m_disabledSprite.renderer.enabled = true;
			collider.enabled = false;
		}

		m_hoverSprite.renderer.enabled = false;
		m_lightSprite.renderer.enabled = false;
	}

	public void BottlePlaced()
	{
		if ((m_associatedBottle != null) && m_associatedBottle.IsComplete())
		{
			m_disabledSprite.renderer.enabled = false;
			// A collider that is still off shows this selector has just become available, so the
			// pulse plays only on that change.
			if (!collider.enabled)
			{
				StartCoroutine(_PulseSelector());
			}
			collider.enabled = true;
		}
	}

	public void OnPuzzleComplete()
	{
		collider.enabled = false;
		if (m_disabledSprite != null)
		{
			m_disabledSprite.renderer.enabled = false;
		}
		m_hoverSprite.renderer.enabled = false;
		m_lightSprite.renderer.enabled = false;
	}

	private void Update()
	{
		if (m_bPulsing)
			return;
		
		m_hoverSprite.renderer.enabled = (HybridInput.LastHovered == gameObject);
	}

	private void OnInputUp()
	{
		if (!m_puzzle.CanBeActive)
			return;
	
		// Also checked here, so a selector whose bottle is not complete does nothing even if it
		// receives input.
		if ((m_associatedBottle == null) || m_associatedBottle.IsComplete())
		{
			m_puzzle.ColorSelected(m_colorIndex);

			AudioManager.PlaySFX(PourClip);
			StartCoroutine(_FlashLight());
		}
	}

	/// <summary>
	/// Two 0.25-second flashes separated by 0.15-second gaps, lasting 0.8 seconds in total.
	/// </summary>
	private IEnumerator _FlashLight()
	{
		m_lightSprite.renderer.enabled = true;
		yield return new WaitForSeconds(0.25f);
		m_lightSprite.renderer.enabled = false;
		yield return new WaitForSeconds(0.15f);
		m_lightSprite.renderer.enabled = true;
		yield return new WaitForSeconds(0.25f);
		m_lightSprite.renderer.enabled = false;
		yield return new WaitForSeconds(0.15f);
	}

	private IEnumerator _PulseSelector()
	{
		m_bPulsing = true;

		m_hoverSprite.renderer.enabled = true;
		Color c = m_hoverSprite.renderer.material.color;

		float p = 0.0f;
		float startTime = Time.time;
		while (p < 1.0f)
		{
			p = (Time.time - startTime) / 0.75f;
			if (p > 1.0f) p = 1.0f;
			// Alpha follows sin(πp), rising from 0 to full at 0.375 seconds and back to 0 at 0.75
			// seconds.
			m_hoverSprite.renderer.material.color = new Color(c.r, c.g, c.b, Mathf.Sin(p * Mathf.PI));
			yield return 1;
		}
		m_hoverSprite.renderer.material.color = c;
		m_hoverSprite.renderer.enabled = false;
	
		m_bPulsing = false;

		// Turns the collider back on unless the puzzle has finished, since completion disables the
		// selectors.
		if (!m_puzzle.IsComplete())
		{
			collider.enabled = true;
		}
	}
}
