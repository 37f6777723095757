/*
 * A hidden difference set up by the puzzle through Init, which stores the sprite's UV and clears
 * it so the difference is hidden. A release while the puzzle can be active marks it found, fades
 * the sprite back in and tells the puzzle to recount the remaining differences.
 */
using UnityEngine;

public class SpotTheDifferenceHotspot : MonoBehaviour 
{
	[SerializeField] private Sprite m_sprite;

	private SpotTheDifferencePuzzle m_puzzle;

	private SpriteUV m_spriteUV;

	private bool m_bFound;

	public AudioClip Click;

	public bool Found
	{
		get { return m_bFound; }
	}

	public void Init( SpotTheDifferencePuzzle puzzle )
	{
		m_puzzle = puzzle;
		m_spriteUV = m_sprite.GetSpriteUV();
		m_sprite.SetSpriteUV(null);
	}

	private void OnInputUp()
	{
		if (!m_puzzle.CanBeActive)
		{
			return;
		}
		if (Click != null)
		{
			AudioManager.PlaySFX(Click);
		}
		// Found never resets, so tapping the same difference again triggers a recount but does not
		// lower the count twice.
		m_bFound = true;
		m_sprite.FadeToSpriteUV(m_spriteUV, 0.5f);
		m_puzzle.DifferenceSelected();
	}
}
