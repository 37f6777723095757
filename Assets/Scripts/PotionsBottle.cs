/*
 * One potion bottle that holds a colour index and shows it using the fluid sprite UV that the
 * puzzle holds for that index. It is complete when the index equals its target. Colours are
 * combined with a bitwise OR in AddColor, so an index acts as a set of flag bits. Init must run
 * first because it stores the puzzle and the starting position used by the move animation.
 * Releasing input on an incomplete bottle hands it to the puzzle, which drives moving, hiding and
 * recolouring.
 */
using UnityEngine;
using System.Collections;

public class PotionsBottle : MonoBehaviour
{
	[SerializeField] private int m_targetColorIndex;
	[SerializeField] private Sprite m_bottleSprite;
	[SerializeField] private Sprite m_fluidSprite;
	[SerializeField] private bool m_isHidden;

	public AudioClip BottleClip;

	private PotionsPuzzle m_puzzle;
	private int m_colorIndex;
	private Vector3 m_initialPosition;

	public void Init(PotionsPuzzle puzzle)
	{
		m_puzzle = puzzle;

		m_initialPosition = m_bottleSprite.transform.position;

		if (!m_isHidden)
		{
			SetColor(0);
		}
		else
		{
			// A hidden bottle starts with colour 0, no fluid UV and both renderers off.
			m_colorIndex = 0;
			m_fluidSprite.SetSpriteUV(null);
			m_bottleSprite.renderer.enabled = m_fluidSprite.renderer.enabled = false;
		}
	}

	public int GetColor()
	{
		return m_colorIndex;
	}

	public void SetColor(int colorIndex, bool bImmediate = true)
	{
		m_colorIndex = colorIndex;

		m_bottleSprite.renderer.enabled = m_fluidSprite.renderer.enabled = true;
		m_isHidden = false;

		// The immediate path swaps the UV at once, while the other path fades over 0.6 seconds and
		// holds SkippableLockout until the fade finishes.
		if (bImmediate)
		{
			m_fluidSprite.SetSpriteUV(m_puzzle.GetBottleFluidSpriteUV(m_colorIndex));
		}
		else
		{
			StartCoroutine(_SetColor());
		}
	}

	public Vector3 GetBottlePosition()
	{
		return m_bottleSprite.transform.position;
	}

	public Coroutine MoveBottleToPosition(Vector3 position)
	{
		return StartCoroutine(_MoveBottleToPosition(position));
	}

	public void OnPuzzleComplete()
	{
		SetColor(m_targetColorIndex);
		collider.enabled = false;
	}

	/// <summary>
	/// Moves the bottle in an arc over 0.6 seconds by adding sin(πp)·150 to a straight lerp, so at
	/// p = 0.5 it is 150 units above the midpoint. Afterwards it jumps back to its start position,
	/// because the puzzle hides it or recolours the bottle it flew to.
	/// </summary>
	private IEnumerator _MoveBottleToPosition(Vector3 position)
	{
		float p = 0.0f;
		float startTime = Time.time;
		while (p < 1.0f)
		{
			p = (Time.time - startTime) / 0.6f;
			if (p > 1.0f) p = 1.0f;
			m_bottleSprite.transform.position = Vector3.Lerp(m_initialPosition, position, p) + new Vector3(0.0f, Mathf.Sin(p * Mathf.PI) * 150.0f, 0.0f);
			yield return 1;
		}
		m_bottleSprite.transform.position = m_initialPosition;
	}

	private IEnumerator _SetColor()
	{
		SkippableLockout.Add();

		yield return m_fluidSprite.FadeToSpriteUV(m_puzzle.GetBottleFluidSpriteUV(m_colorIndex), 0.6f);

		SkippableLockout.Subtract();
	}

	public void AddColor(int colorIndex)
	{
		// ORs the new bits into the current ones, so adding 2 to 1 gives 3, and adding a bit that
		// is already set changes nothing apart from the fade.
		SetColor(m_colorIndex | colorIndex, false);
	}

	public void Hide()
	{
		m_isHidden = true;
		m_fluidSprite.SetSpriteUV(null);
		m_bottleSprite.renderer.enabled = m_fluidSprite.renderer.enabled = false;
	}

	public bool IsComplete()
	{
		return (m_colorIndex == m_targetColorIndex);
	}

	private void OnInputUp()
	{
		if (IsComplete())
			return;
	
		AudioManager.PlaySFX(BottleClip);
		m_puzzle.BottleSelected(this);
	}
}
