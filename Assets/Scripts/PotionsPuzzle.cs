/*
 * Coordinates the potions puzzle: target bottles, one mixing bottle, colour selectors and a reset
 * button. Choosing a target bottle flies it to the mixing bottle, which takes its colour while the
 * target is hidden. Selectors then OR colours into the mixing bottle, and choosing the mixing
 * bottle flies it back and hands its colour to the target. When every target bottle matches its
 * target colour, bottles and selectors are locked and a panel slides 160 units left before
 * OnCompleted runs. m_selectedBottle and m_bottleMoving hold the shared state that gates these
 * steps.
 */
using UnityEngine;
using System.Collections;
using System;

public class PotionsPuzzle : Puzzle, IStateListener
{
	[SerializeField] private StateBool m_puzzleEnableState;
	[SerializeField] private StateBool m_puzzleCompleteState;
	[SerializeField] private PotionsBottle[] m_targetBottles;
	[SerializeField] private PotionsBottle m_mixingBottle;
	[SerializeField] private PotionsColorSelector[] m_colorSelectors;
	[SerializeField] private PotionsResetButton m_resetButton;
	[SerializeField] private Sprite m_pouringPaintSprite;
	[SerializeField] private Transform m_panelDoor;
	[SerializeField] private SpriteUV[] m_bottleFluidSpriteUVs;
	[SerializeField] private SpriteUV[] m_pouringPaintSpriteUVs;

	private PotionsBottle m_selectedBottle;
	private bool m_bottleMoving;
	private Vector3 m_pouringPaintStartPos;

	public AudioClip m_slideopen;

	private Vector3 m_panelStartPos;

	/// <summary>
	/// Reaches the same completion path as solving the puzzle: sound, locking and the sliding
	/// panel.
	/// </summary>
	public override void Skip()
	{
		base.Skip();
		
		AudioManager.PlaySFX(m_slideopen);
		
		HandlePuzzleComplete();
		StartCoroutine(_SlidePanel());
	}

	// Cast to bool to be false if the state was never set
    private bool IsEnabled()
    {
        if (m_puzzleEnableState)
            return m_puzzleEnableState.Value && !m_puzzleCompleteState.Value;
        else
            return !m_puzzleCompleteState.Value;
    }

    public override bool CanBeActive
    {
        get { return IsEnabled(); }
    }

    public void OnStateChange()
    {
        if (CanBeActive)
            Active = true;
    }


    /// <summary>
    /// The index is a bottle's colour index, a combination of bits, so the array needs an entry for
    /// every combination that can be reached.
    /// </summary>
    public SpriteUV GetBottleFluidSpriteUV(int index)
	{
		return m_bottleFluidSpriteUVs[index];
	}

	public void ColorSelected(int colorIndex)
	{
		// Colour only goes into the mixing bottle while a bottle is on the tray, but the pour
		// animation plays either way.
		if (m_selectedBottle != null)
		{
			m_mixingBottle.AddColor(colorIndex);
		}
		StartCoroutine(_PourPaint(colorIndex));
	}

	public void BottleSelected(PotionsBottle bottle)
	{
		// A target bottle is taken only when none is on the tray. The mixing bottle sends it back
		// only when one is on the tray and no move is running. Any other click is ignored.
		if ((bottle != m_mixingBottle) && (m_selectedBottle == null))
		{
			m_selectedBottle = bottle;
			StartCoroutine(_MoveSelectedBottleToMixingTray());
		}
		else if ((m_selectedBottle != null) && (bottle == m_mixingBottle) && !m_bottleMoving)
		{
			StartCoroutine(_MoveMixingBottleToOrigin());
		}
	}

	private IEnumerator _MoveSelectedBottleToMixingTray()
	{
		SkippableLockout.Add();
		m_bottleMoving = true;

		// Yielding the returned Coroutine waits for the flight to finish before the colour is
		// handed over and the target is hidden.
		yield return m_selectedBottle.MoveBottleToPosition(m_mixingBottle.GetBottlePosition());
		m_mixingBottle.SetColor(m_selectedBottle.GetColor());
		m_selectedBottle.Hide();
		m_resetButton.ActivateButton();
		m_bottleMoving = false;

		SkippableLockout.Subtract();
	}

	private IEnumerator _MoveMixingBottleToOrigin()
	{
		SkippableLockout.Add();
		m_bottleMoving = true;

		yield return m_mixingBottle.MoveBottleToPosition(m_selectedBottle.GetBottlePosition());
		m_selectedBottle.SetColor(m_mixingBottle.GetColor());
		m_mixingBottle.Hide();
		m_selectedBottle = null;
		m_resetButton.DeactivateButton();
		m_bottleMoving = false;

		// Selectors whose bottle has just become complete turn on here.
		Array.ForEach(m_colorSelectors, selector => selector.BottlePlaced());

		if (IsComplete())
		{
			AudioManager.PlaySFX(m_slideopen);

			HandlePuzzleComplete();
			StartCoroutine(_SlidePanel());
		}

		SkippableLockout.Subtract();
	}

	public void HandleReset()
	{
		m_mixingBottle.SetColor(0);
	}

	public bool IsComplete()
	{
		// Array.TrueForAll returns true for an empty array.
		return Array.TrueForAll(m_targetBottles, b => b.IsComplete());
	}

	private IEnumerator _SlidePanel()
	{
		float p = 0.0f;
		float startTime = Time.time;
		while (p < 1.0f)
		{
			p = (Time.time - startTime) / 1.0f;
			if (p > 1.0f) p = 1.0f;
			m_panelDoor.position = Vector3.Lerp(m_panelStartPos, m_panelStartPos + new Vector3(-160.0f, 0.0f, 0.0f), p);
			yield return 1;
		}

		OpenPanel();
		StartCoroutine(OnCompleted());
	}

	private void HandlePuzzleComplete()
	{
		Array.ForEach(m_targetBottles, bottle => bottle.OnPuzzleComplete());
		Array.ForEach(m_colorSelectors, selector => selector.OnPuzzleComplete());
	}

	private void OpenPanel()
	{
		m_panelDoor.position = m_panelStartPos + new Vector3(-160.0f, 0.0f, 0.0f);
	}

	/// <summary>
	/// Shows the pour sprite with the chosen colour, fades it out over 0.8 seconds while it drops
	/// 302 units, then places it at (0, 95, 0), all under SkippableLockout.
	/// </summary>
	private IEnumerator _PourPaint(int colorIndex)
	{
		SkippableLockout.Add();
		
		m_pouringPaintSprite.SetSpriteUV(m_pouringPaintSpriteUVs[colorIndex]);
		m_pouringPaintSprite.FadeToSpriteUV(null, 0.8f);

		float p = 0.0f;
		float startTime = Time.time;
		while (p < 1.0f)
		{
			p = (Time.time - startTime) / 0.8f;
			if (p > 1.0f) p = 1.0f;
			m_pouringPaintSprite.transform.position = Vector3.Lerp(m_pouringPaintStartPos, m_pouringPaintStartPos + new Vector3(0.0f, -302.0f, 0.0f), p);
			yield return 1;
		}
		m_pouringPaintSprite.transform.position = new Vector3(0.0f, 95.0f, 0.0f);
		
		SkippableLockout.Subtract();
	}

	/// <summary>
	/// Initialises the bottles before the selectors, because selector Init reads IsComplete on its
	/// bottle. An already completed puzzle opens the panel and locks the pieces without animation.
	/// </summary>
	protected override void Start()
	{
		Array.ForEach(m_targetBottles, bottle => bottle.Init(this));
		m_mixingBottle.Init(this);
		Array.ForEach(m_colorSelectors, selector => selector.Init(this));
		m_resetButton.Init(this);
		m_pouringPaintStartPos = m_pouringPaintSprite.transform.position;

		m_panelStartPos = m_panelDoor.position;

		if (m_puzzleEnableState)
			StateManager.Subscribe(m_puzzleEnableState, this);
	
		if (m_puzzleCompleteState.Value)
		{
			OpenPanel();
			HandlePuzzleComplete();
		}

		base.Start();
	}

	protected override void OnDestroy()
	{
		if (m_puzzleEnableState)
			StateManager.Unsubscribe(m_puzzleEnableState, this);
	
		base.OnDestroy();
	}
}
