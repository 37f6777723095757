/*
 * Drives one fish that swims across the screen and can be caught by tapping it. FishScript
 * launches any fish whose Moving is false through InitFish, and Update then moves it by
 * AddVelocity each frame. ResetFish parks the fish off screen and clears Moving after it passes
 * the far edge or after a catch. A tap is checked against the first orb, in order 1 to 5, whose
 * CaughtFish flag is still clear. A match animates the fish into that orb's check mark and then
 * sets the flag that FishScript watches to advance stages.
 */
using UnityEngine;
using System.Collections;

public class Fish : MonoBehaviour
{
    public int FishColor;
    public bool TravelFromRight;

    public bool Moving;
    public FishScript Controller;

    public AudioClip CatchClip;
    public AudioClip WrongClip;

    private float timer;
    private float delay = 0.5f;

    public Vector3 StartPosition
    {
        get;
        set;
    }

    public Vector3 AddVelocity
    {
        get;
        set;
    }

    /// <summary>
    /// Set while the catch animation runs, it stops Update's movement so that the coroutine alone
    /// places the fish; ResetFish clears it.
    /// </summary>
    bool m_bCaught;

    // Use this for initialization
    void Start()
    {
        Moving = false;
    }

    public void ResetFish()
    {
        Moving = false;
        m_bCaught = false;
        transform.localScale = Vector3.one;
        // Turns the collider back on after _CatchFish turned it off, which kept the same fish from
        // being tapped twice during its animation.
        collider.enabled = true;
        if (TravelFromRight)
        {
            Vector3 NewPosition = new Vector3(1000, 0, -300);
            transform.position = NewPosition;
        }
        else
        {
            Vector3 NewPosition = new Vector3(-900, 0, -300);
            transform.position = NewPosition;
        }
    }

    public void InitFish(Vector3 Speed)
    {
        timer = 0.0f;
        delay = Random.Range(0.0f, 1.0f);

        float xStart = 0.0f;
        // This call uses the int overload, so yStart is a whole number from -150 to 239.
        float yStart = Random.Range(-150, 240);
        float zStart = -300.0f;


        if (Controller.Stage1.Value)
        {
            zStart = Random.Range(0, -349);
        }
        if (Controller.Stage2.Value)
        {
            zStart = Random.Range(0, -349);
        }
        if (Controller.Stage3.Value)
        {
            zStart = Random.Range(0, -349);
        }

        // Right-travelling fish start at x 1000 and left-travelling fish at -900, the same edges
        // Update uses to recycle them.
        if (TravelFromRight)
        {
            xStart = 1000.0f;
            AddVelocity = Speed;
        }
        else
        {
            xStart = -900.0f;
            AddVelocity = Speed;
        }
        Vector3 NewPosition = new Vector3(xStart, yStart, zStart);
        StartPosition = NewPosition;
        transform.position = StartPosition;

        Moving = true;
    }

    public void OnInputDown()
    {
        // A tap does nothing unless one of the stage checks passes; CatchFish then decides between
        // a catch and a miss.
        if (Controller.Stage1)
        {
            CatchFish();
        }
        else if (Controller.Stage2)
        {
            CatchFish();
        }
        else if (Controller.Stage3)
        {
            CatchFish();
        }
    }

    IEnumerator _CatchFish(OrbScript orb)
    {
        SkippableLockout.Add();
        m_bCaught = true;
        collider.enabled = false;


        Vector3 startPos = transform.position;
        Vector3 endPos = orb.CheckMark.transform.position;
        // The fish keeps its own z, so only x and y move toward the check mark while the scale
        // shrinks to zero over the same 0.5 s.
        endPos.z = startPos.z;

        float startTime = Time.time;
        float p = 0.0f;
        while (p < 1)
        {
            p = (Time.time - startTime) / 0.5f;
            if (p > 1)
            {
                p = 1;
            }


            transform.position = Vector3.Lerp(startPos, endPos, p);
            transform.localScale = Vector3.Lerp(Vector3.one, Vector3.zero, p);

            yield return 1;
        }

        bool bLastFish = false;
        // The flag is chosen again after the animation, as the first clear flag whose orb wants
        // this colour, rather than taken from orb.
        if (!Controller.CaughtFish1 && FishColor == Controller.Orb1.CurrFish)
        {
            Controller.CaughtFish1 = true;
        }
        else if (!Controller.CaughtFish2 && FishColor == Controller.Orb2.CurrFish)
        {
            Controller.CaughtFish2 = true;
        }
        else if (!Controller.CaughtFish3 && FishColor == Controller.Orb3.CurrFish)
        {
            Controller.CaughtFish3 = true;
        }
        else if (!Controller.CaughtFish4 && FishColor == Controller.Orb4.CurrFish)
        {
            Controller.CaughtFish4 = true;
        }
        else if (!Controller.CaughtFish5 && FishColor == Controller.Orb5.CurrFish)
        {
            // The fifth flag is held back and set after the 0.5 s pause below, so the last check
            // mark shows before FishScript sees all five flags and hides the marks.
            bLastFish = true;
        }


        // ResetFish clears Moving, so FishScript relaunches this fish on its next Update.
        ResetFish();

        orb.CheckMark.renderer.enabled = true;

        if (bLastFish)
        {
            yield return new WaitForSeconds(0.5f);
            Controller.CaughtFish5 = true;
        }

        SkippableLockout.Subtract();
    }




    public void CatchFish()
    {
        // Only the lowest-numbered orb without a catch is considered. For example, with orb 1 done
        // and Orb2.CurrFish at 3, a fish with FishColor 3 is caught and any other colour plays
        // WrongClip.
        if (!Controller.CaughtFish1)
        {
            if (FishColor == Controller.Orb1.CurrFish)
            {
                StartCoroutine(_CatchFish(Controller.Orb1));
                if (CatchClip != null)
                {
                    AudioManager.PlaySFX(CatchClip);
                }
            }
            else if (WrongClip != null)
            {
                AudioManager.PlaySFX(WrongClip);
            }
        }
        else if (!Controller.CaughtFish2)
        {
            if (FishColor == Controller.Orb2.CurrFish)
            {
                StartCoroutine(_CatchFish(Controller.Orb2));
                if (CatchClip != null)
                {
                    AudioManager.PlaySFX(CatchClip);
                }
            }
            else if (WrongClip != null)
            {
                AudioManager.PlaySFX(WrongClip);
            }
        }

        else if (!Controller.CaughtFish3)
        {
            if (FishColor == Controller.Orb3.CurrFish)
            {
                StartCoroutine(_CatchFish(Controller.Orb3));
                if (CatchClip != null)
                {
                    AudioManager.PlaySFX(CatchClip);
                }
            }
            else if (WrongClip != null)
            {
                AudioManager.PlaySFX(WrongClip);
            }
        }

        else if (!Controller.CaughtFish4)
        {
            if (FishColor == Controller.Orb4.CurrFish)
            {
                StartCoroutine(_CatchFish(Controller.Orb4));
                if (CatchClip != null)
                {
                    AudioManager.PlaySFX(CatchClip);
                }
            }
            else if (WrongClip != null)
            {
                AudioManager.PlaySFX(WrongClip);
            }
        }

        else if (!Controller.CaughtFish5)
        {
            if (FishColor == Controller.Orb5.CurrFish)
            {
                StartCoroutine(_CatchFish(Controller.Orb5));
                if (CatchClip != null)
                {
                    AudioManager.PlaySFX(CatchClip);
                }
            }
            else if (WrongClip != null)
            {
                AudioManager.PlaySFX(WrongClip);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Moving && !m_bCaught)
        {
            if (TravelFromRight)
            {
                // Velocity is added once per frame and is not scaled by time: at -3 per frame, a
                // fish starting at x 1000 passes -900 after about 634 frames and is reset.
                if (transform.position.x < -900)
                {
                    ResetFish();
                }
                transform.position += AddVelocity;
            }
            else
            {
                if (transform.position.x > 1000)
                {
                    ResetFish();
                }
                transform.position += AddVelocity;
            }
        }
    }
}
