/*
 * A target on the giant that stays locked until every StateBool in Requirements is true.
 * ColourState shows its current weak colour: 0 to 3, -1 for none and 4 once defeated. After
 * unlocking, a non-hand target changes colour every five seconds. A hand target loops HandOpen and
 * HandClose and shows a colour only between becoming idle and closing. Tapping while a guard is
 * raised sends the colour to the controller, and a match calls Attacked. The third hit defeats the
 * target.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GiantBattleHotspot : MonoBehaviour
{
    public GiantBattleController Controller;
    private bool Unlocked;
    public List<StateBool> Requirements;
    public StateInt ColourState;

    private bool ColourSwapActive;

    private int Hits;

    public bool Hands;

    public StateBool Open;
    public StateBool Idle;
    public StateBool Close;
    public StateBool Defeat;
    public StateBool Complete;
    public StateBool Hurt;

    public AudioClip AttackClip;
    public AudioClip HurtClip;

    void Start()
    {
        if (null != Open)
        {
            Open.Value = false;
        }
        if (null != Idle)
        {
            Idle.Value = false;
        } 
        if (null != Close)
        {
            Close.Value = false;
        }
        if (null != Defeat)
        {
            Defeat.Value = false;
        }
        if (null != Complete)
        {
            Complete.Value = false;
        }
        if (null != Hurt)
        {
            Hurt.Value = false;
        }
        // Unlocked stays false with an empty list, but CheckedLocked returns true for an empty
        // list, so the first tap, CheckStart or StartColours unlocks it.
        if (Requirements.Count > 0)
        {
            Unlocked = CheckedLocked();
        }
        // -1 means no colour, which no guard's GuardValue is expected to match.
        ColourState.Value = -1;

        if (Hands)
        {
            StartCoroutine("HandOpen");
        }
    }

    public void StartColours()
    {
        // Stops a second SwapColours from running, and also blocks hands, whose HandClose sets
        // this flag while a colour is shown.
        if (ColourSwapActive)
        {
            return;
        }
        if (!Unlocked)
        {
            Unlocked = CheckedLocked();
            if (!Unlocked)
            {
                return;
            }
        }
        StartCoroutine("SwapColours");
    }

    IEnumerator SwapColours()
    {
        ColourSwapActive = true;
 
        // The integer Range gives 0 to 3; the clamp keeps that range.
        int newColour = Random.Range(0, 4);
        newColour = Mathf.Clamp(newColour, 0, 3);
        ColourState.Value = newColour;

        // Colours change every five seconds until the puzzle's complete state is set.
        while (!Controller.m_puzzleCompleteState.Value)
        {
            yield return new WaitForSeconds(5);
            newColour = Random.Range(0, 4);
            newColour = Mathf.Clamp(newColour, 0, 3);
            Appearance.CrossfadeTime = 0.2f;
            ColourState.Value = newColour;
        }         
    }

    IEnumerator HandOpen()
    {
        // Waits 3 to 5 seconds, since the integer Range excludes 6.
        int WaitTime = Random.Range(3, 6);
        yield return new WaitForSeconds(WaitTime);
        if (!Defeat.Value)
        {
            Open.Value = true;
            // Defeat must be assigned for hand targets, since it is read here without a null
            // check.
            StartCoroutine("HandClose");            
        }
    }

    IEnumerator HandClose()
    {
        // The colour is shown only once Idle becomes true.
        while (!Idle.Value)
        {
            yield return 0;
        }

        ColourSwapActive = true;

        int newColour = Random.Range(0, 4);
        newColour = Mathf.Clamp(newColour, 0, 3);
        ColourState.Value = newColour;

        // The colour stays up for 5 to 7 seconds before the hand closes and the cycle repeats.
        int WaitTime = Random.Range(5, 8);
        yield return new WaitForSeconds(WaitTime);
        if (!Defeat.Value)
        {
            Close.Value = true;
            ColourSwapActive = false;
            ColourState.Value = -1;
            StartCoroutine("HandOpen");
        }
    }

    /// <summary>
    /// Starts colours only when this call is the one that unlocks the target; an already unlocked
    /// target is left alone.
    /// </summary>
    public void CheckStart()
    {
        if (!Unlocked)
        {
            Unlocked = CheckedLocked();
            if (!Unlocked)
            {
                return;
            }
            StartCoroutine("SwapColours");
        }
    }

    /// <summary>
    /// Returns true when every requirement is set, and also for an empty list.
    /// </summary>
    private bool CheckedLocked()
    {
        for (int i = 0; i < Requirements.Count; i++)
        {
            if (!Requirements[i].Value)
            {
                return false;
            }
        }
        return true;
    }
    
	void OnInputDown()
    {
        if (!Unlocked)
        {
            Unlocked = CheckedLocked();
            if (!Unlocked)
            {
                return;
            }
        }
        // The sound plays before the hand and guard checks, so a rejected attack is still heard.
        if (AttackClip != null)
        {
            AudioManager.PlaySFX(AttackClip);
        }
        if (Hands)
        {
            // A hand can be hit only while it is idle and not closing.
            if (!Idle.Value || Close.Value)
            {
                return;
            }
            if (Controller.CanAttack() && !Complete.Value)
            {
                Controller.Attack(ColourState.Value, this);
            }
        }
        else
        {
            if (Controller.CanAttack() && !Complete.Value)
            {
                Controller.Attack(ColourState.Value, this);
            }
        }        
    }

    public void Attacked()
    {
        Hits++;
        Hurt.Value = true;

        if (HurtClip != null)
        {
            AudioManager.PlaySFX(HurtClip);
        }        

        if (Hands)
        {
            AudioManager.PlaySFX(Controller.m_successSounds);
            ColourSwapActive = false;
            ColourState.Value = -1;
            // Cancels any pending HandOpen, HandClose or SwapColours so the cycle restarts
            // cleanly.
            StopAllCoroutines();
            // Example: hits 1 and 2 close the hand and reopen it; the third hit (Hits 3) defeats
            // it.
            if (Hits > 2)
            {
                Defeat.Value = true;
                // Colour 4 marks the defeated target.
                ColourState.Value = 4;
                Controller.TryHead();
            }
            else
            {
                Close.Value = true;
                ColourState.Value = -1;
                StartCoroutine("HandOpen");
            }
        }
        else
        {
            ColourSwapActive = false;
            StopAllCoroutines();
            if (Hits > 2)
            {
                Defeat.Value = true;
                ColourState.Value = 4;
                Controller.CheckComplete();
            }
            else
            {
                AudioManager.PlaySFX(Controller.m_successSounds);
                // After a non-final hit the colour cycle restarts at once with a new colour.
                StartCoroutine("SwapColours");
            }
        }
    }
}
