using UnityEngine;

public class LockboxParentPuzzle : Puzzle, IStateListener
{
    //states required to allow this puzzle to be active
    [SerializeField]StateBool[] m_missingStates = null;
    /// <summary>
    /// Checkers are built in Start from the state arrays. CanBeActive must not be evaluated before
    /// then.
    /// </summary>
    StateVariableChecker[] m_missingStatesVC;

    //state to check to see if we can interact
    [SerializeField]StateBool m_completeStateVar = null;
    StateVariableChecker m_completeStatesVC;

    //misc
    [SerializeField]Zoomup m_zoomup = null;

    /// <summary>
    /// A persisted flag that keeps a scene reload from resetting dials the player already turned.
    /// </summary>
    [SerializeField]StateBool m_isInitted = null;

    [SerializeField]LockboxDial[] m_dials = null;
    [SerializeField]LockboxUnlock m_unlockButton = null;

    public bool IsInitted
    {
        get
        {
            return m_isInitted.Value;
        }
        // The setter deliberately does nothing; m_isInitted is only written in Init.
        set
        {
        }
    }

    private void Init()
    {
        //initialize only if flag wasn't found
        if (!IsInitted)
        {
            //initialize puzzle
            foreach (LockboxDial dial in m_dials) dial.InitDial();
            m_isInitted.Value = true;
        }
    }

    // Use this for initialization
    protected override void Start ()
    {
        // Dials are initialised before base.Start, so saved positions exist before the puzzle
        // decides whether it is active.
        Init();

        //subscribe to our own state to enable/disable
        foreach (StateBool missingState in m_missingStates)
        {
            StateManager.Subscribe(missingState, this);
        }

        //precompute state verifying class
        m_missingStatesVC = new StateVariableChecker[m_missingStates.Length];
        for (int i = 0; i < m_missingStates.Length; i++)
        {
            m_missingStatesVC[i] = new StateVariableChecker(m_missingStates[i]);
        }
        m_completeStatesVC = new StateVariableChecker(m_completeStateVar);

        //call parent
        base.Start();
	}

    //check whether the puzzle can be active
    public override bool CanBeActive
    {
        get
        {
            // Active only when every prerequisite holds, the puzzle is not finished, and, if a
            // zoomup is set, that zoomup is the current one.
            bool canBeActive = AllMissingStates() && !IsComplete() && (m_zoomup != null ? Zoomup.Current == m_zoomup : true);
            Debug.Log(":::::::::: Lockbox canbeactive: " + canBeActive + " " + AllMissingStates() + " " + !IsComplete() + " " + (m_zoomup != null ? Zoomup.Current == m_zoomup : true)) ;
            return canBeActive;
        }
    }

    //check all other states are active
    private bool AllMissingStates()
    {
        foreach (StateVariableChecker stateVC in m_missingStatesVC)
        {
            if (!stateVC.Check())
                return false;
        }

        return true;
    }

    //check if complete
    private bool IsComplete()
    {
        return m_completeStatesVC.Check();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        //unsubscribe from our own state
        foreach (StateBool missingState in m_missingStates)
        {
            StateManager.Unsubscribe(missingState, this);
        }
    }

    //called when state changes
    public void OnStateChange()
    {
        // Only turns the puzzle on. Losing a prerequisite does not deactivate it here.
        if (CanBeActive)
        {
            //activate puzzle
            Active = true;
        }
    }

    //check all dials for a win
    public void CheckWin()
    {
        bool win = true;
        // Every dial is checked without breaking early, so each gem gets refreshed.
        foreach (LockboxDial dial in m_dials)
        {
            if (dial.CheckWin() == false)
            {
                win = false;
            }
        }

        if (win)
        {
            //we have won. disable puzzle
            Active = false;
            //set completed
            StartCoroutine(OnCompleted());
        }
    }

    /// <summary>
    /// Sets every dial to its win face, then runs the normal win path so completion stays the same.
    /// </summary>
    public override void Skip()
    {
        //set win for all dials
        foreach (LockboxDial dial in m_dials)
        {
            dial.SetWin();
        }

        //check our win and hopefully display it
        CheckWin();
    }
}
