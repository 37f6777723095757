/*
 * Runs the barrel puzzle: a ball rests on one of several BarrelSpot nodes, and a click rolls it
 * along the links that match the lid's current rotation until those links run out. BallClicked
 * finds the start spot by id, walks either its next or its previous links to their end, and hands
 * the collected spots to the ball's _Move coroutine. Once that coroutine finishes, CheckWin
 * compares the ball's spot id with m_winId. Activation uses the shared gate: the puzzle may switch
 * on once every required state checks true and the completion state does not. Awake resets ball
 * and lid on every load, while Init's ball setup runs only while a persisted flag is false.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BarrelParentPuzzle : Puzzle, IStateListener
{
	/// <summary>
	/// States that must all check true before the puzzle may activate; each one is subscribed in
	/// Start and unsubscribed in OnDestroy.
	/// </summary>
	[SerializeField] private StateBool[] m_missingStates;
	/// <summary>
	/// When this checks true the puzzle counts as done, which keeps CanBeActive false.
	/// </summary>
	[SerializeField] private StateBool m_completeStateVar;
    /// <summary>
    /// Built in Start with one checker per entry of m_missingStates, in the same order; it is null
    /// until then.
    /// </summary>
    private StateVariableChecker[] m_missingStatesVC;
    private StateVariableChecker m_completeStatesVC;
	/// <summary>
	/// Persisted flag that lets the ball's first-time setup in Init run only while it is false.
	/// </summary>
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
        // Sets the flag and calls InitBall together, so once the flag is true, later loads skip
        // InitBall and keep only the reset done in Awake.
        if (!IsInitted)
        {
            m_isInitted.Value = true;
            // Runs after Awake's Reset, because Awake always comes before Start, so InitBall works
            // on an already reset ball.
            m_ball.InitBall();
        }
    }

	/// <summary>
	/// Id of the spot the ball must rest on for CheckWin to succeed; Skip also searches m_spots for
	/// this id.
	/// </summary>
	[SerializeField] private int m_winId;
	[SerializeField] private BarrelBall m_ball;
    [SerializeField] private BarrelLid m_lid;
    /// <summary>
    /// Every spot that can be searched by id; BallClicked, GetSpotPos and Skip each use the first
    /// spot whose id matches.
    /// </summary>
    [SerializeField] private BarrelSpot[] m_spots;

    protected void Awake()
    {
        // Runs on every load, before Start, so ball and lid begin in their reset state whether or
        // not Init calls InitBall.
        Reset();
    }

    /// <summary>
    /// Public so BarrelReset can return the ball and lid to their reset state while the puzzle is
    /// running.
    /// </summary>
    public void Reset()
    {
        m_ball.Reset();
        m_lid.Reset();
    }

	// Use this for initialization
	protected override void Start ()
    {
        // The order is Init, then subscriptions, then checkers, then base.Start; CanBeActive
        // dereferences both checker fields, so it cannot be read before they are built here.
        Init();
        foreach (StateBool statebool in m_missingStates)
        {
            StateManager.Subscribe(statebool, this);
        }
        // One checker per missing state, with the same index as its StateBool.
        m_missingStatesVC = new StateVariableChecker[m_missingStates.Length];
        for (int i = 0; i < m_missingStates.Length; i++)
        {
            m_missingStatesVC[i] = new StateVariableChecker(m_missingStates[i]);
        }
        m_completeStatesVC = new StateVariableChecker(m_completeStateVar);

		// Called only after every checker exists, so anything it reads through CanBeActive finds
		// them ready.
		base.Start();
	}
    public override bool CanBeActive
    {
        get
        {
            // True when every required state checks true and the completion state does not; with
            // an empty m_missingStates only the completion state decides.
            return AllMissingStates() && !IsComplete();
        }
    }

    private bool AllMissingStates()
    {
        // Returns false at the first failing checker; an empty array gives true.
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

        // Drops the subscriptions made in Start, one for each entry of m_missingStates.
        foreach (StateBool statebool in m_missingStates)
        {
            StateManager.Unsubscribe(statebool, this);
        }
    }

    /// <summary>
    /// Listener callback for the subscribed states; it can switch the puzzle on but never switches
    /// it off.
    /// </summary>
    public void OnStateChange()
    {
        if (CanBeActive)
        {
            Active = true;
        }
    }

    public void CheckWin()
    {
        bool bWin = true;
        // The only win rule is that the ball's current spot id equals m_winId; on a mismatch
        // nothing changes.
        if (m_ball.GetCurrentSpotId() != m_winId)
        {
            bWin = false;
        }
        if (bWin)
        {
            // Deactivates before OnCompleted starts, so the puzzle is already off while completion
            // runs.
            Active = false;
            StartCoroutine(OnCompleted());
        }
	}
	
    /// <summary>
    /// Builds the ball's path from spot spotId and starts the move. The switch picks the link set
    /// from the lid rotation. goingNext picks which direction is tried first, and the other
    /// direction is the fallback when the preferred first link is null. Only spots after the start
    /// spot go into path. lastIdToFinish and lastIsListSpot end up describing the final spot of the
    /// walk.
    /// </summary>
    public void BallClicked(int spotId, bool goingNext)
    {
        List<BarrelSpot> path = new List<BarrelSpot>();
        // True when the walk follows next links and false for previous links; it is passed on to
        // the ball's move.
        bool dir = true;
        // Keeps spotId when no link is found, but then path is empty and no move starts.
        int lastIdToFinish = spotId;
        bool lastIsListSpot = false;
        // Only rotations 0, 90, 180 and 270 build a path; any other value leaves path empty and
        // leads to the warning below.
        switch (m_lid.GetLidRotation())
        {
            // Rotation 0 walks the Next0 and Prev0 links.
            case (0):
                // Linear search for the clicked spot; an id with no match leaves path empty.
                foreach (BarrelSpot spot in m_spots)
                {
                    if (spot.GetId() == spotId)
                    {
                        // With goingNext the next chain is preferred and the previous chain is the
                        // fallback; otherwise the order is reversed.
                        if (goingNext)
                        {
                            if (spot.Next0Spot != null)
                            {
                                dir = true;
                                // Example: with Next0 links 1 -> 2 -> 3 and no Next0 on spot 3,
                                // clicking spot 1 gives path [2, 3], dir true, lastIdToFinish 3,
                                // and lastIsListSpot taken from spot 3.
                                BarrelSpot tempSpot = spot.Next0Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                // Follows links until one is null; the links must not form a
                                // cycle, or this loop never ends.
                                while (tempSpot != null)
                                {
                                    // Each step appends a spot and overwrites the finishing
                                    // values, so after the loop they belong to the last spot
                                    // reached.
                                    if (tempSpot.Next0Spot != null)
                                    {
                                        tempSpot = tempSpot.Next0Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }   
                            else if (spot.Prev0Spot != null)
                            {
                                // Fallback when the spot has no Next0 link: the ball rolls back
                                // along Prev0 even though goingNext was requested.
                                dir = false;
                                BarrelSpot tempSpot = spot.Prev0Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Prev0Spot != null)
                                    {
                                        tempSpot = tempSpot.Prev0Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Previous-first order for goingNext false; a spot with only a Next0
                            // link still sends the ball forward through the branch below.
                            if (spot.Prev0Spot != null)
                            {
                                dir = false;
                                BarrelSpot tempSpot = spot.Prev0Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Prev0Spot != null)
                                    {
                                        tempSpot = tempSpot.Prev0Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                            else if (spot.Next0Spot != null)
                            {
                                // Example: a spot with Prev0 null and Next0 -> 5, where 5 has no
                                // Next0, gives path [5] and dir true even though goingNext was
                                // false.
                                dir = true;
                                BarrelSpot tempSpot = spot.Next0Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Next0Spot != null)
                                    {
                                        tempSpot = tempSpot.Next0Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                        }
                        // Leaves the search once the matching spot is handled, so a later spot
                        // with a duplicate id is never used.
                        break;
                    }
                }
                break;
            // A lid rotation of 270 walks the Next90 and Prev90 links; the preference and fallback
            // steps match the rotation 0 case.
            case (270):
                foreach (BarrelSpot spot in m_spots)
                {
                    if (spot.GetId() == spotId)
                    {
                        if (goingNext)
                        {
                            // Preferred first link when goingNext is true, with Prev90 as the
                            // fallback.
                            if (spot.Next90Spot != null)
                            {
                                dir = true;
                                BarrelSpot tempSpot = spot.Next90Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                // Walks Next90 links to their end, collecting each spot and
                                // updating the finishing values.
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Next90Spot != null)
                                    {
                                        tempSpot = tempSpot.Next90Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                            else if (spot.Prev90Spot != null)
                            {
                                dir = false;
                                BarrelSpot tempSpot = spot.Prev90Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Prev90Spot != null)
                                    {
                                        tempSpot = tempSpot.Prev90Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Previous-first order when goingNext is false, with Next90 as the
                            // fallback.
                            if (spot.Prev90Spot != null)
                            {
                                dir = false;
                                BarrelSpot tempSpot = spot.Prev90Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Prev90Spot != null)
                                    {
                                        tempSpot = tempSpot.Prev90Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                            else if (spot.Next90Spot != null)
                            {
                                dir = true;
                                BarrelSpot tempSpot = spot.Next90Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Next90Spot != null)
                                    {
                                        tempSpot = tempSpot.Next90Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                        }
                        // Stops at the first spot with a matching id, as in the other cases.
                        break;
                    }
                }
                break;
            // Rotation 180 walks the Next180 and Prev180 links with the same preference and
            // fallback.
            case (180):
                foreach (BarrelSpot spot in m_spots)
                {
                    if (spot.GetId() == spotId)
                    {
                        if (goingNext)
                        {
                            // Example: Next180 links 4 -> 7 -> 8 from clicked spot 4 give path [7,
                            // 8], dir true and lastIdToFinish 8.
                            if (spot.Next180Spot != null)
                            {
                                dir = true;
                                BarrelSpot tempSpot = spot.Next180Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Next180Spot != null)
                                    {
                                        tempSpot = tempSpot.Next180Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                            else if (spot.Prev180Spot != null)
                            {
                                // Fallback to Prev180 when the spot has no Next180 link.
                                dir = false;
                                BarrelSpot tempSpot = spot.Prev180Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Prev180Spot != null)
                                    {
                                        tempSpot = tempSpot.Prev180Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Previous-first order when goingNext is false, with Next180 as the
                            // fallback.
                            if (spot.Prev180Spot != null)
                            {
                                dir = false;
                                BarrelSpot tempSpot = spot.Prev180Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Prev180Spot != null)
                                    {
                                        tempSpot = tempSpot.Prev180Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                            else if (spot.Next180Spot != null)
                            {
                                dir = true;
                                BarrelSpot tempSpot = spot.Next180Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Next180Spot != null)
                                    {
                                        tempSpot = tempSpot.Next180Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
                break;
            // A lid rotation of 90 walks the Next270 and Prev270 links, with the same preference
            // and fallback steps.
            case (90):
                foreach (BarrelSpot spot in m_spots)
                {
                    if (spot.GetId() == spotId)
                    {
                        if (goingNext)
                        {
                            // Preferred first link when goingNext is true, with Prev270 as the
                            // fallback.
                            if (spot.Next270Spot != null)
                            {
                                dir = true;
                                BarrelSpot tempSpot = spot.Next270Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Next270Spot != null)
                                    {
                                        tempSpot = tempSpot.Next270Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                            else if (spot.Prev270Spot != null)
                            {
                                dir = false;
                                BarrelSpot tempSpot = spot.Prev270Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Prev270Spot != null)
                                    {
                                        tempSpot = tempSpot.Prev270Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Previous-first order when goingNext is false, with Next270 as the
                            // fallback.
                            if (spot.Prev270Spot != null)
                            {
                                dir = false;
                                BarrelSpot tempSpot = spot.Prev270Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Prev270Spot != null)
                                    {
                                        tempSpot = tempSpot.Prev270Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                            else if (spot.Next270Spot != null)
                            {
                                dir = true;
                                BarrelSpot tempSpot = spot.Next270Spot;
                                path.Add(tempSpot);
                                lastIdToFinish = tempSpot.GetId();
                                lastIsListSpot = tempSpot.IsListSpot;
                                while (tempSpot != null)
                                {
                                    if (tempSpot.Next270Spot != null)
                                    {
                                        tempSpot = tempSpot.Next270Spot;
                                        path.Add(tempSpot);
                                        lastIdToFinish = tempSpot.GetId();
                                        lastIsListSpot = tempSpot.IsListSpot;
                                    }
                                    else
                                    {
                                        tempSpot = null;
                                    }
                                }
                            }
                        }
                        break;
                    }
                }
                break;
        }
        // An empty path means no spot with this id, no link in either direction for this rotation,
        // or an unhandled rotation; in each case the ball stays put.
        if (path.Count > 0)
        {
            // The move runs as a coroutine, so BallClicked returns before the ball arrives, and
            // the win test happens later inside _MoveBall.
            StartCoroutine(_MoveBall(path, dir, lastIdToFinish, lastIsListSpot));
        }
        else
        {
            Debug.LogWarning("WARNING: Ball didn't return any path!");
        }
    }

    /// <summary>
    /// Waits for the ball's own _Move coroutine to finish before testing for a win, so CheckWin
    /// sees the spot the ball ended on. moveToLid receives IsListSpot of the last spot in the path.
    /// </summary>
    private IEnumerator _MoveBall(List<BarrelSpot> list, bool dir, int lastId, bool moveToLid)
    {
        yield return StartCoroutine(m_ball._Move(list, dir, lastId, moveToLid));

        CheckWin();

        yield break;
    }

    public void OnInputDown()
    {
    }
	
	/// <summary>
	/// Busy while either the ball or the lid reports busy; BarrelReset will not reset during that
	/// time.
	/// </summary>
	public bool IsBusy () 
    {
        return m_ball.IsBusy || m_lid.IsBusy;
	}

    /// <summary>
    /// Returns the world position of the first spot with this id. An unknown id logs an error and
    /// returns the origin, which callers receive like any real position.
    /// </summary>
    public Vector3 GetSpotPos(int id)
    {
        foreach (BarrelSpot spot in m_spots)
        {
            if (spot.GetId() == id)
            {
                return spot.transform.position;
            }
        }
        Debug.LogError("ERROR: Spot Id: [" + id + "] does not exist!");
        return new Vector3(0, 0, 0);

    }

    public override void Skip()
    {
        // Places the ball directly on the first spot whose id is m_winId; if no spot has that id,
        // the ball is not moved.
        foreach (BarrelSpot spot in m_spots)
        {
            if (spot.GetId() == m_winId)
            {
                m_ball.SetWin(spot);
                break;
            }
        }
        // The lid is set through SetWin, and then the normal win test runs. That test deactivates
        // the puzzle and starts OnCompleted only if the ball's spot id now equals m_winId.
        m_lid.SetWin();
        CheckWin();
    }
}
