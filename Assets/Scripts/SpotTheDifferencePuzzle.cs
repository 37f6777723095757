using UnityEngine;

/// <summary>
/// Spot-the-difference puzzle: completes when no hotspot remains unfound and shows the remaining
/// count.
/// </summary>
public class SpotTheDifferencePuzzle : Puzzle, IStateListener {
	
	//logic
	[SerializeField] private StateBool				m_puzzleEnableState;		// If bound, puzzle will only become active if bound to state is true
	[SerializeField] private StateBool				m_puzzleCompleteState;		// Puzzle will turn off bound state when complete and will not activate if bound state is true
	
	[SerializeField] private SpotTheDifferenceHotspot[]	m_hotspots;

	[SerializeField] private TaggedText 			m_differencesTextTag;
	[SerializeField] private PixelCorrectSpriteText	m_differencesText;

	// Puzzles must define the CanBeActive property and return the logic determining whether the puzzle should be active
	private bool IsEnabled()
	{
		if (m_puzzleEnableState)
		{
			return m_puzzleEnableState.Value && !m_puzzleCompleteState.Value;
		}
		else
		{
			return !m_puzzleCompleteState.Value;
		}
	}

	public override bool CanBeActive
	{
		get
		{
			return IsEnabled();
		}
	}

	public void OnStateChange ()
	{
		if (CanBeActive)
		{
			Active = true;
		}
	}

	/// <summary>
	/// Recounts from all hotspots instead of decrementing, so repeated taps on one spot cannot skew
	/// the number.
	/// </summary>
	public void DifferenceSelected()
	{
		int numDifferences = GetNumDifferencesRemaining();
		UpdateDifferencesText( numDifferences );
		// Completion starts only when the last difference is found.
		if (numDifferences == 0)
		{
			StartCoroutine(OnCompleted());
		}
	}

	private int GetNumDifferencesRemaining()
	{
		int differences = 0;
		System.Array.ForEach( m_hotspots, hotspot =>
		{
			if (!hotspot.Found)
			{
				differences++;
			}
		});
		return differences;
	}

	private void UpdateDifferencesText( int differences )
	{
		// Label text is followed by a space and the count, e.g. the tag text then " 3".
		m_differencesText.Text = m_differencesTextTag.text + " " + differences;
	}

	protected override void Start()
	{
		// Hotspots must be initialised before the count is shown, since Init blanks their sprites
		// and links them to this puzzle.
		System.Array.ForEach( m_hotspots, hotspot =>
		{
			hotspot.Init(this);
		});

		if (m_puzzleEnableState)
		{
			StateManager.Subscribe(m_puzzleEnableState, this);
		}

		UpdateDifferencesText( GetNumDifferencesRemaining() );

		// Always call base.Start() last
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		if (m_puzzleEnableState)
		{
			StateManager.Unsubscribe(m_puzzleEnableState, this);
		}
		
		// Always call base.OnDestroy() last
		base.OnDestroy();
	}
}
