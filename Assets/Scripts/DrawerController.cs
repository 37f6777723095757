/*
 * Key-and-slot puzzle. Tapping a DrawerKey selects it, and Update makes the selected key follow
 * the last input position. Tapping a DrawerHotspot places the selected key in that slot, sending
 * back any key already there; with no key selected, tapping a slot empties it. DrawerTry calls
 * Test, which runs FailQueue unless every slot holds its CorrectKey. On success it runs
 * CompleteQueue, waits for ProfileLock to clear and finishes through OnCompleted. Input counts
 * only while the puzzle is Active and HalfClosed is false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DrawerController : Puzzle, IStateListener
{
	//logic
	
	public StateBool m_puzzleEnableState;				// If bound, puzzle will only become active if bound to state is true
	public StateBool m_puzzleCompleteState;				// Puzzle will turn off bound state when complete and will not activate if bound state is true
	
	public SpriteAnimation	m_correctEntryAnim;
	public Sprite[]		m_failSprites;


	public List<DrawerHotspot> DrawerHotspots;
	public List<DrawerKey> DrawerKeys;

    public ActionQueue FailQueue;
    public ActionQueue CompleteQueue;
    /// <summary>
    /// Null means no key is being carried.
    /// </summary>
    public DrawerKey SelectedKey;
    public StateBool HalfClosed;
	public AudioClip[]		m_successSounds		= new AudioClip[0];
	public AudioClip[]		m_failSounds		= new AudioClip[0];

    void Update()
    {
        if (SelectedKey == null)
        {
            return;
        }
	   Vector2 Pos = HybridInput.LastInputPosition;
       // The carried key's transform follows the input position every frame, at a fixed z.
       SelectedKey.Key.position = new Vector3(Pos.x, Pos.y, -900.0f);
    }

    public void ResetKey(int keyid)
    {
        // Slots store KeyID values and pass them back here, so each key's KeyID must equal its
        // index in DrawerKeys.
        DrawerKeys[keyid].ResetPosition();
    }

    public void SelectSpot(DrawerHotspot spot)
    {
        // Tapping a slot with nothing carried empties that slot and returns its key.
        if (SelectedKey == null)
        {
            spot.ResetSpot();
            return;
        }

        // SetKey first sends back any key already in the slot, then records the new one; the
        // carried key is then marked used and dropped.
        spot.SetKey(SelectedKey.KeyID);
        SelectedKey.Placed();
        SelectedKey = null;
    }

    public void SelectKey(DrawerKey key)
    {
        // Tapping the carried key again deselects it.
        if (SelectedKey != key)
        {
            SetSelectedKey(key);
        }
        else
        {
            SetSelectedKey(null);
        }
    }

    private void SetSelectedKey(DrawerKey key)
    {
        if (SelectedKey != null)
        {
            // A previously carried key is sent back to its start before the switch.
            SelectedKey.ResetPosition();
        }
        SelectedKey = key;
    }

    public bool InputActive()
    {
        if (Active && !HalfClosed.Value)
        {
            return true;
        }
        return false;
    }

    public void Test()
    {
        for (int i = 0; i < DrawerHotspots.Count; i++)
        {
            // Fails on the first slot that is wrong or empty, since an empty slot holds -1.
            if (!DrawerHotspots[i].Complete())
            {
                StartCoroutine("Fail");
                return;
            }
        }
        StartCoroutine("Complete");
    }

    public IEnumerator Fail()
    {
        yield return 0;
        if (FailQueue)
        {
            FailQueue.StartActionQueue();
        }
    }

    public IEnumerator Complete()
    {
        yield return 0;
        if (CompleteQueue)
        {
            CompleteQueue.StartActionQueue();
        }
        // Yielding an integer waits one frame, the same as yield return 0.
        yield return 2;
        // Completion waits until ProfileLock is released.
        while (ProfileLock.Locked)
        {
            yield return 0;
        }

        CheckComplete();
    }

	protected override void Start()
    {
		if (m_puzzleEnableState)
		{
			StateManager.Subscribe(m_puzzleEnableState, this);
		}

        for (int i = 0; i < DrawerHotspots.Count; i++)
        {
            // -1 marks an empty slot, so all slots start empty.
            DrawerHotspots[i].KeyInt.Value = -1;
        }
        HalfClosed.Value = false;
		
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
	
	/// <summary>
	/// No check is made here; Complete reaches this only after Test has found every slot correct.
	/// </summary>
	public void CheckComplete ()
    {
		StartCoroutine(OnCompleted());
	}
	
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
	
	public void OnStateChange()
    {
		if (CanBeActive)
        {
			Active = true;
		}
	}

	public void HotspotPressed(int hotspotID)
	{
        if (!IsEnabled())
		{
			return;
		}
    }
}
