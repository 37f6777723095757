/*
 * Runs a puzzle with no input of its own: it activates through the shared state gate and wins once
 * every state in m_toWin checks true. It subscribes to both the gate states and the win states, so
 * any change to either calls OnStateChange, which may activate the puzzle and then test for a win.
 */
using UnityEngine;

public class MirrorFlowerParentPuzzle : Puzzle, IStateListener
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

    private void Init()
    {
        if (!IsInitted)
        {
            // Only sets the flag; this puzzle has no first-time setup beyond that.
            m_isInitted.Value = true;
        }
    }


    /// <summary>
    /// States that must all check true for a win, each with a checker built in Start.
    /// </summary>
    [SerializeField] private StateBool[] m_toWin;
    private StateVariableChecker[] m_toWinStatesVC;

	// Use this for initialization
	protected override void Start ()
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

        // Subscribing to the win states makes each change to them re-run OnStateChange and so
        // CheckWin.
        foreach (StateBool statebool in m_toWin)
        {
            StateManager.Subscribe(statebool, this);
        }
        m_toWinStatesVC = new StateVariableChecker[m_toWin.Length];
        for (int i = 0; i < m_toWin.Length; i++)
        {
            m_toWinStatesVC[i] = new StateVariableChecker(m_toWin[i]);
        }

        // Called after both checker arrays exist, since CanBeActive and CheckWin dereference them.
        base.Start();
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
        // Drops the win-state subscriptions made in Start as well.
        foreach (StateBool statebool in m_toWin)
        {
            StateManager.Unsubscribe(statebool, this);
        }
    }

    public void OnStateChange()
    {
        if (CanBeActive)
        {
            Active = true;
        }
        // Runs right after a possible activation, so if the win states are already true when the
        // gate opens, the puzzle completes in the same call.
        if (Active)
        {
            CheckWin();
        }
    }

    /// <summary>
    /// A win deactivates the puzzle and starts its completion. An empty m_toWin counts as a win at
    /// once.
    /// </summary>
    public void CheckWin()
    {
        bool bWin = true;
        // Logs every time the win test runs.
        Debug.Log("####### CHeckWin()!");

        // Does not stop early; every checker is evaluated even after one fails.
        foreach (StateVariableChecker vc in m_toWinStatesVC)
        {
            if (!vc.Check())
            {
                bWin = false;
            }
        }
        if (bWin)
        {
            Active = false;
            StartCoroutine(OnCompleted());
        }
	}
}
