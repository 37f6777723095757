/*
 * Runs the door question puzzle. A random target tile index is kept in a persisted StateInt, and
 * that tile's text fades in on m_textSprite. Pressing the target marks the tile won, lights the
 * first unlit light and picks a new target. A wrong press flashes that tile, picks a new target,
 * and asks every other tile and every light to reset. The puzzle wins when all lights are lit, and
 * m_bSwappingTiles blocks tile input while a new target is faded in.
 */
using UnityEngine;
using System.Collections;

public class DoorParentPuzzle : Puzzle, IStateListener
{
    [SerializeField] private StateBool[] m_missingStates;
	[SerializeField] private StateBool m_completeStateVar;
    private StateVariableChecker[] m_missingStatesVC;
    private StateVariableChecker m_completeStatesVC;
	[SerializeField] private StateBool m_isInitted;
	
    public bool IsInitted
    {
        get
        {
            return m_isInitted.Value;
        }
        set { }
    }

	[SerializeField] private DoorTile[] m_tiles;
	[SerializeField] private StateInt m_currentTileStateVar;
	[SerializeField] private PixelCorrectSpriteText m_textSprite;
	[SerializeField] private DoorLight[] m_lights;

	public float m_fadeInTime = 0.25f;
	public float m_fadeOutTime = 0.25f;

	/// <summary>
	/// True for the whole of _DoNext; DoorTile ignores hover and presses while it is set.
	/// </summary>
	private bool m_bSwappingTiles;

	public bool IsSwappingTile
	{
		get { return m_bSwappingTiles; }
		set { }
	}

	private void Init()
    {
        if (!IsInitted)
        {
            m_isInitted.Value = true;
            // Random.Range with int arguments excludes the upper bound, so the index is in 0 to
            // m_tiles.Length - 1.
            m_currentTileStateVar.Value = Random.Range(0, m_tiles.Length);
        }
    }

	protected void Awake()
	{
		// The question text starts fully transparent until a _Show runs.
		m_textSprite.renderer.material.color = new Color(1, 1, 1, 0);
	}

	// Use this for initialization
    protected override void Start()
    {
        Init();
        foreach (StateBool statebool in m_missingStates)
        {
            StateManager.Subscribe(statebool, this);
        }
        m_missingStatesVC = new StateVariableChecker[m_missingStates.Length];
        for (int i = 0; i < m_missingStates.Length; i++)
        {
            m_missingStatesVC[i] = new StateVariableChecker(m_missingStates[i]);
        }
        m_completeStatesVC = new StateVariableChecker(m_completeStateVar);

		base.Start();

		// After base.Start, a puzzle that is already active fades its current question in straight
		// away.
		if (Active)
            StartCoroutine (_Show ());
    }
    public override bool CanBeActive
    {
        get
        {
            return AllMissingStates() && !IsComplete();
        }
    }

    private bool AllMissingStates()
    {
        foreach (StateVariableChecker vc in m_missingStatesVC)
        {
            if (!vc.Check())
            {
                return false;
            }
        }
        return true;
    }

    private bool IsComplete()
    {
        return m_completeStatesVC.Check();
    }

	protected override void OnDestroy()
    {
        base.OnDestroy();

        foreach (StateBool statebool in m_missingStates)
        {
            StateManager.Unsubscribe(statebool, this);
        }
    }

    public void OnStateChange()
    {
        if (CanBeActive)
        {
            Active = true;     
			// Fades in the current question when a state change activates the puzzle.
			StartCoroutine (_Show ());
        }
    }

    public void CheckWin()
    {
        bool bWin = true;
        // Every light is checked; an empty m_lights counts as a win.
        foreach (DoorLight light in m_lights)
        {
            if (!light.Win)
            {
                bWin = false;
            }
        }
        if (bWin)
        {
            Active = false;
            StartCoroutine(_Hide());
            StartCoroutine(OnCompleted());
        }
    }

	public void TilePressed(DoorTile d)
	{
        // Compares the pressed tile with the tile at the current target index.
        if (d == m_tiles[m_currentTileStateVar.Value])
        {
            d.SetWin();
            // Lights only the first unlit light, so each correct press adds one light in array
            // order.
            foreach (DoorLight light in m_lights)
            {
                if (!light.Win)
                {
                    light.Win = true;
                    break;
                }
            }
            CheckWin();
            // A winning press has already set Active false in CheckWin, so no new target is chosen
            // after the last light.
            if (Active)
            {
                DoNext();
            }
        }
        else
        {
            d.DoWrong();
            DoNext();
            // The pressed tile is left out of the reset; the others reset through their next
            // Update.
            foreach (DoorTile tile in m_tiles)
            {
                if (tile != d)
                {
                    tile.ResetWin();
                }
            }
            foreach (DoorLight light in m_lights)
            {
                light.ResetWin();
            }
        }
	}
	
	private void DoNext()
    {
        StartCoroutine(_DoNext());
    }

    private IEnumerator _DoNext()
	{
		m_bSwappingTiles = true;
		// hide text
		yield return StartCoroutine (_Hide());
        int newValue = Random.Range(0, m_tiles.Length);
        // Rerolls until the index differs from the current target and its tile is not won, so at
        // least one such tile must exist or the loop never ends. The fade-out before it spans at
        // least one frame, so the deferred tile resets from a wrong press have already been
        // applied by then.
        while (newValue == m_currentTileStateVar.Value || m_tiles[newValue].IsWin())
        {
            newValue = Random.Range(0, m_tiles.Length);
        }
        m_currentTileStateVar.Value = newValue;
        // show delay
        yield return new WaitForSeconds(0.5f);
		// show text
		yield return StartCoroutine (_Show());
		m_bSwappingTiles = false;
	}

	IEnumerator _Show()
	{
        yield return new WaitForSeconds(0.1f);
		// The current tile's text is passed through Stringx.InterpretEscapeStrings and then
		// LocalText.Get before it is shown.
		m_textSprite.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_tiles[m_currentTileStateVar.Value].GetText()));
		float startTime = Time.time;
		float t = 0;
		while (t < 1)
		{
			t = (Time.time - startTime) / m_fadeInTime;
			if (!(t <= 1))
				t = 1;
			// Alpha rises linearly with t; with 0.25 s, the text is at half opacity after 0.125 s.
			m_textSprite.renderer.material.color = new Color(1, 1, 1, t);
			yield return 0;
		}
	}

	IEnumerator _Hide()
	{
		float startTime = Time.time;
		float t = 0;
		while (t < 1)
		{
			t = (Time.time - startTime) / m_fadeOutTime;
			if (!(t <= 1))
				t = 1;
			m_textSprite.renderer.material.color = new Color(1, 1, 1, 1 - t);
			yield return 0;
		}
	}

    public override void Skip()
    {
        // Setting Win on each light starts its fade-in, and then the normal win test completes the
        // puzzle.
        foreach (DoorLight light in m_lights)
        {
            light.Win = true;
        }
        CheckWin();
    }
}
