/*
 * Runs a three-stage fish-catching puzzle. Each stage flag stays set once set, so each block in
 * Update uses the next stage's flag to tell which stage is current. The current stage relaunches
 * every idle fish at a stage-specific speed. When all five CaughtFish flags are set, it clears
 * them and the check marks and sets the next stage flag. The orbs watch the stage flags to pick
 * new colours, and the fish set the CaughtFish flags. After stage 3 is cleared, the orbs are
 * hidden and the completion coroutine starts once.
 */
using UnityEngine;
using System;

public class FishScript : Puzzle, IStateListener
{
    public StateBool m_puzzleEnableState;
    public StateBool m_puzzleCompleteState;
    public AudioClip StageCompleteClip;
    public AudioClip CompleteClip;

    public Fish[] MyFish;
    public StateBool Stage1;
    public StateBool Stage2;
    public StateBool Stage3;

    public OrbScript Orb1;
    public OrbScript Orb2;
    public OrbScript Orb3;
    public OrbScript Orb4;
    public OrbScript Orb5;
    int Orb1Value;
    int Orb2Value;
    int Orb3Value;
    int Orb4Value;
    int Orb5Value;

    bool Stage1OrbsInit;
    bool Stage2OrbsInit;
    bool Stage3OrbsInit;

    //Fish flags
    public bool CaughtFish1
    {
        get;
        set;
    }

    public bool CaughtFish2
    {
        get;
        set;
    }

    public bool CaughtFish3
    {
        get;
        set;
    }
    public bool CaughtFish4
    {
        get;
        set;
    }

    public bool CaughtFish5
    {
        get;
        set;
    }

    bool GameFinished;

    bool IsEnabled()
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
        get { return IsEnabled(); }
    }

    public void OnStateChange()
    {
        // OnStateChange only switches the puzzle on and starts stage 1; it never turns the puzzle
        // off.
        if (CanBeActive)
        {
            Active = true;
            Stage1.Value = true;
        }
    }
    // Use this for initialization
    protected override void Start()
    {
        // All stage flags are cleared before the enable check, so at Start the puzzle is either at
        // stage 1 or at no stage.
        Stage1.Value = false;
        Stage2.Value = false;
        Stage3.Value = false;
        ResetValues();

        if (m_puzzleEnableState)
        {
            StateManager.Subscribe(m_puzzleEnableState, this);
        }
        if (IsEnabled())
        {
            Stage1.Value = true;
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

    void ResetValues()
    {
        CaughtFish1 = false;
        CaughtFish2 = false;
        CaughtFish3 = false;
        CaughtFish4 = false;
        CaughtFish5 = false;

        // Hiding the check marks here also clears the previous stage's ticks whenever a stage
        // completes.
        Orb1.CheckMark.renderer.enabled = false;
        Orb2.CheckMark.renderer.enabled = false;
        Orb3.CheckMark.renderer.enabled = false;
        Orb4.CheckMark.renderer.enabled = false;
        Orb5.CheckMark.renderer.enabled = false;
    }
    // Update is called once per frame
    protected override void Update()
    {
        // Nothing below runs once the completion flag is set or the enable flag is clear, because
        // CanBeActive then reports false.
        if (CanBeActive)
        {
            if (Stage1.Value && !Stage2.Value)
            {
                if (!Stage1OrbsInit)
                {
                    Orb1Value = Orb1.CurrFish;
                    Orb2Value = Orb2.CurrFish;
                    Orb3Value = Orb3.CurrFish;
                    Orb4Value = Orb4.CurrFish;
                    Orb5Value = Orb5.CurrFish;
                    Stage1OrbsInit = true;
                }
                foreach (Fish tFish in MyFish)
                {
                    // An idle fish, whether never launched or just reset after leaving the screen
                    // or being caught, is launched again at once.
                    if (tFish.Moving == false)
                    {
                        if (tFish.TravelFromRight)
                        {
                            // Stage 1 speeds are 2 to 4 units per frame, negative for fish coming
                            // from the right so that they head left.
                            Vector3 SpeedFish = new Vector3(UnityEngine.Random.Range(-4.0f, -2.0f), 0.0f, 0.0f);
                            tFish.InitFish(SpeedFish);
                        }
                        else
                        {
                            Vector3 SpeedFish = new Vector3(UnityEngine.Random.Range(2.0f, 4.0f), 0.0f, 0.0f);
                            tFish.InitFish(SpeedFish);
                        }
                    }
                }
                // Fish sets CaughtFish5 only after flags 1 to 4 are set and a 0.5 s pause has
                // passed, so this test fails until that pause ends.
                if (CaughtFish1 && CaughtFish2 && CaughtFish3 && CaughtFish4 && CaughtFish5)
                {
                    ResetValues();
                    // Stage1 stays true while Stage2 is set, so the stage 2 block below runs in
                    // this same frame.
                    Stage2.Value = true;
                    if (StageCompleteClip != null)
                    {
                        AudioManager.PlaySFX(StageCompleteClip);
                    }
                }
            }
            if (Stage2.Value && !Stage3.Value)
            {
                if (!Stage2OrbsInit)
                {
                    Orb1Value = Orb1.CurrFish;
                    Orb2Value = Orb2.CurrFish;
                    Orb3Value = Orb3.CurrFish;
                    Orb4Value = Orb4.CurrFish;
                    Orb5Value = Orb5.CurrFish;
                    Stage2OrbsInit = true;
                }
                foreach (Fish tFish in MyFish)
                {
                    if (tFish.Moving == false)
                    {
                        if (tFish.TravelFromRight)
                        {
                            // Stage 2 raises the speed range to 3 to 5 units per frame.
                            Vector3 SpeedFish = new Vector3(UnityEngine.Random.Range(-5.0f, -3.0f), 0.0f, 0.0f);
                            tFish.InitFish(SpeedFish);
                        }
                        else
                        {
                            Vector3 SpeedFish = new Vector3(UnityEngine.Random.Range(3.0f, 5.0f), 0.0f, 0.0f);
                            tFish.InitFish(SpeedFish);
                        }
                    }
                }
                if (CaughtFish1 && CaughtFish2 && CaughtFish3 && CaughtFish4 && CaughtFish5)
                {
                    ResetValues();
                    Stage3.Value = true;
                    if (StageCompleteClip != null)
                    {
                        AudioManager.PlaySFX(StageCompleteClip);
                    }
                }
            }
            // No later stage flag stops this block, so GameFinished keeps completion from firing
            // again on later frames.
            if (Stage3.Value)
            {
                if (!Stage3OrbsInit)
                {
                    Orb1Value = Orb1.CurrFish;
                    Orb2Value = Orb2.CurrFish;
                    Orb3Value = Orb3.CurrFish;
                    Orb4Value = Orb4.CurrFish;
                    Orb5Value = Orb5.CurrFish;
                    Stage3OrbsInit = true;
                }
                foreach (Fish tFish in MyFish)
                {
                    if (tFish.Moving == false)
                    {
                        if (tFish.TravelFromRight)
                        {
                            // Stage 3 speeds are 4 to 6 units per frame.
                            Vector3 SpeedFish = new Vector3(UnityEngine.Random.Range(-6.0f, -4.0f), 0.0f, 0.0f);
                            tFish.InitFish(SpeedFish);

                        }
                        else
                        {
                            Vector3 SpeedFish = new Vector3(UnityEngine.Random.Range(4.0f, 6.0f), 0.0f, 0.0f);
                            tFish.InitFish(SpeedFish);
                        }
                    }
                }
                if (CaughtFish1 && CaughtFish2 && CaughtFish3 && CaughtFish4 && CaughtFish5 && GameFinished == false)
                {
                    GameFinished = true;
                    // Hiding the orbs also stops their own Update, so they no longer react to
                    // stage flags.
                    Orb1.Hide();
                    Orb2.Hide();
                    Orb3.Hide();
                    Orb4.Hide();
                    Orb5.Hide();

                    StartCoroutine(OnCompleted());
                    if (CompleteClip != null)
                    {
                        AudioManager.PlaySFX(CompleteClip);
                    }
                }
            }
        }
        // base.Update runs every frame, whether or not the puzzle can be active.
        base.Update();
    }
}
