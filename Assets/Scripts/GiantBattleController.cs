/*
 * Boss fight. A GiantBattleGuard raised by the player calls Raised with its GuardValue, which
 * makes one attack possible. Tapping a GiantBattleHotspot calls Attack with that hotspot's current
 * colour, and a matching colour lands a hit through Attacked. The raised guard is lowered either
 * way. Hand hotspots call TryHead when defeated; a non-hand hotspot's defeat calls CheckComplete,
 * which finishes only when Defeated is true. RoarLoop sets Roar and plays sounds every 9 or 10
 * seconds until the puzzle is complete.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiantBattleController : Puzzle, IStateListener
{
	//logic
	public StateBool m_puzzleEnableState;				// If bound, puzzle will only become active if bound to state is true
    public StateBool m_puzzleCompleteState;				// Puzzle will turn off bound state when complete and will not activate if bound state is true

    public SpriteAnimation	m_correctEntryAnim;
    public Sprite[]		m_failSprites;

    public StateBool Defeated;

    private bool AttackReady;

    public GiantBattleHotspot Head;

    public StateBool Roar;
    public AudioClip RoarClip;

    /// <summary>
    /// -1 means no guard is raised.
    /// </summary>
    private int CurrGuard = -1;
    public List<GiantBattleGuard> Guardians;
    public AudioClip[]		m_successSounds		= new AudioClip[0];
    public AudioClip[]		m_failSounds		= new AudioClip[0];

    public void Raised(int guardian)
    {
        AttackReady = true;
        // Raising a second guard puts the first one back through Remove, which does not call
        // Lowered, so the attack stays ready for the new guard.
        if (CurrGuard >= 0)
        {
            Guardians[CurrGuard].Remove();
        }
        CurrGuard = guardian;
    }

    public void Lowered()
    {
        AttackReady = false;
        CurrGuard = -1;
    }

    public bool CanAttack()
    {
        return AttackReady;
    }

    public void TryHead()
    {
        Head.CheckStart();
    }

    /// <summary>
    /// Hotspots check CanAttack first, and AttackReady is only true after Raised, so CurrGuard is a
    /// valid index here.
    /// </summary>
    public void Attack(int currvalue, GiantBattleHotspot hotspot)
    {
        if (CurrGuard == currvalue)
        {
            Guardians[CurrGuard].Lower();
            AttackReady = false;
            hotspot.Attacked();
        }
        else
        {
            // A wrong colour still uses up the raised guard without a hit.
            Guardians[CurrGuard].Lower();
            AttackReady = false;
        }
    }

    private IEnumerator RoarLoop()
    {
        Roar.Value = true;
        while (!m_puzzleCompleteState.Value)
        {
            // The integer overload excludes the upper bound, so the wait is 9 or 10 seconds.
            int waittime = Random.Range(9, 11);
            yield return new WaitForSeconds(waittime);
            if (RoarClip != null)
            {
                AudioManager.PlaySFX(RoarClip);
            }
            Roar.Value = true;
            AudioManager.PlaySFX(m_successSounds);
        }   
    }

	protected override void Start()
    {
		if (m_puzzleEnableState)
		{
			StateManager.Subscribe(m_puzzleEnableState, this);
		}

        Defeated.Value = false;
        Roar.Value = false;

        StartCoroutine("RoarLoop");
        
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
	
	public void CheckComplete()
    {
        if (Defeated.Value)
        {
            // Children without a DisableColliders handler are skipped.
            gameObject.BroadcastMessage("DisableColliders", SendMessageOptions.DontRequireReceiver);
            StartCoroutine(OnCompleted());
        }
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
}
