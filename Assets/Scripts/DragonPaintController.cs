/*
 * Controls a painting puzzle whose sections each hold a colour number, with 0 meaning unpainted.
 * The puzzle is active while the optional enable flag is set and the completion flag is not. It
 * subscribes to the enable flag so OnStateChange can switch it on, and sections call
 * CompleteMiniGame after each paint.
 */
using UnityEngine;
using System;

public class DragonPaintController : Puzzle, IStateListener
{
    [SerializeField] private StateBool m_puzzleEnableState;
    [SerializeField] private StateBool m_puzzleCompleteState;

    public int BrushColor
    {
        get;
        set;
    }

    bool IsEnabled()
    {
        // Without an enable flag, only the completion flag decides whether the puzzle is enabled.
        if (m_puzzleEnableState)
        {
            return m_puzzleEnableState.Value && !m_puzzleCompleteState.Value;
        }
        else
        {
            return !m_puzzleCompleteState.Value;
        }
    }
    public DragonPaintSection[] AllSections;
    public override bool CanBeActive
    {
        get { return IsEnabled(); }
    }


    public void OnStateChange()
    {
        if (CanBeActive)
        {
            Active = true;
        }
    }

    protected override void Start()
    {

        if (m_puzzleEnableState)
        {
            StateManager.Subscribe(m_puzzleEnableState, this);
        }
        base.Start();

    }

    protected override void OnDestroy()
    {
        if (m_puzzleEnableState)
        {
            StateManager.Unsubscribe(m_puzzleEnableState, this);
        }

        base.OnDestroy();
    }



    /// <summary>
    /// A section's tap fires this once CompleteMiniGame holds; CompleteMiniGame itself only reports
    /// whether the win condition holds.
    /// </summary>
    public void FireCompleteAction()
    {
        StartCoroutine(OnCompleted());
    }

    public bool CompleteMiniGame()
    {

        // TrueForAll returns true for an empty array, so with no sections the win condition holds
        // at once.
        return Array.TrueForAll(AllSections, sec => sec.CurrentColor != 0);

    }
}
