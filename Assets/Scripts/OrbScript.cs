/*
 * Shows the fish colour one orb currently asks for, plus a check mark once that orb is filled.
 * When a stage flag is first seen set, the orb slides up, draws a new colour into CurrFish, and
 * slides back; Fish compares CurrFish against its FishColor. Higher-numbered orbs start the slide
 * later. Hide blanks every sprite and stops the orb from reacting to any later stage.
 */
using UnityEngine;
using System.Collections;

public class OrbScript : MonoBehaviour
{
    public Sprite BlueFish;
    public Sprite GreenFish;
    public Sprite PinkFish;
    public Sprite RedFish;
    public Sprite YellowFish;
    public Sprite CheckMark;

    public StateBool Stage1;
    public StateBool Stage2;
    public StateBool Stage3;

    public int OrbNumber;

    public StateBool MinigameStarted;

    public int CurrFish
    {
        get;
        set;
    }

    bool firstStageInit, secondStageInit, thirdStageInit;

    bool m_bHidden;

    Vector3 m_startPosition;
    // Use this for initialization
    void Start()
    {
        // The local position recorded here is the rest point that each slide starts from and
        // returns to.
        m_startPosition = transform.localPosition;
        BlueFish.renderer.enabled = false;
        GreenFish.renderer.enabled = false;
        PinkFish.renderer.enabled = false;
        RedFish.renderer.enabled = false;
        YellowFish.renderer.enabled = false;

        CheckMark.renderer.enabled = false;
    }

    public void InitOrb()
    {
        // The int overload of Random.Range excludes its upper bound, so CurrFish is 1 to 4.
        CurrFish = Random.Range(1, 5);

        DisplayFish(CurrFish);
    }

    public void Hide()
    {
        BlueFish.renderer.enabled = false;
        GreenFish.renderer.enabled = false;
        PinkFish.renderer.enabled = false;
        RedFish.renderer.enabled = false;
        YellowFish.renderer.enabled = false;

        CheckMark.renderer.enabled = false;

        m_bHidden = true;
    }

    void DisplayFish(int myFish)
    {
        // Numbers 1 to 5 map to blue, green, pink, red and yellow; any other number changes no
        // sprite.
        switch (myFish)
        {
            case 1:
                BlueFish.renderer.enabled = true;
                GreenFish.renderer.enabled = false;
                PinkFish.renderer.enabled = false;
                RedFish.renderer.enabled = false;
                YellowFish.renderer.enabled = false;
                break;


            case 2:
                BlueFish.renderer.enabled = false;
                GreenFish.renderer.enabled = true;
                PinkFish.renderer.enabled = false;
                RedFish.renderer.enabled = false;
                YellowFish.renderer.enabled = false;
                break;

            case 3:
                BlueFish.renderer.enabled = false;
                GreenFish.renderer.enabled = false;
                PinkFish.renderer.enabled = true;
                RedFish.renderer.enabled = false;
                YellowFish.renderer.enabled = false;
                break;

            case 4:
                BlueFish.renderer.enabled = false;
                GreenFish.renderer.enabled = false;
                PinkFish.renderer.enabled = false;
                RedFish.renderer.enabled = true;
                YellowFish.renderer.enabled = false;
                break;

            case 5:
                BlueFish.renderer.enabled = false;
                GreenFish.renderer.enabled = false;
                PinkFish.renderer.enabled = false;
                RedFish.renderer.enabled = false;
                YellowFish.renderer.enabled = true;
                break;
        }

    }

    // Update is called once per frame
    void Update()
    {
        if (m_bHidden)
        {
            return;
        }
        // The else-if chain handles at most one new stage per frame. If an earlier stage flag is
        // still set, its init bool makes the chain fall through to the next stage.
        if (MinigameStarted)
        {
            if (Stage1.Value && !firstStageInit)
            {
                StartCoroutine(_SwitchOrb());
                firstStageInit = true;
            }
            else if (Stage2.Value && !secondStageInit)
            {
                StartCoroutine(_SwitchOrb());
                secondStageInit = true;
            }
            else if (Stage3.Value && !thirdStageInit)
            {
                StartCoroutine(_SwitchOrb());
                thirdStageInit = true;
            }
        }
    }

    IEnumerator _SwitchOrb()
    {
        // The delay staggers the orbs: orb 3 waits 0.6 s and orb 5 waits 1.0 s before moving.
        yield return new WaitForSeconds(OrbNumber * 0.2f);
        // The orb rises 160 units above its rest height over 0.6 s, eased by Mathfx.Sinerp.
        float hiddenY = m_startPosition.y + 160.0f;
        float startTime = Time.time;
        float p = 0;
        float currY = m_startPosition.y;
        while (p < 1)
        {
            p = (Time.time - startTime) / 0.6f;
            if (p > 1)
            {
                p = 1;
            }

            currY = Mathfx.Sinerp(m_startPosition.y, hiddenY, p);
            transform.localPosition = new Vector3(m_startPosition.x, currY, m_startPosition.z);
            yield return 1;
        }

        // The new colour is drawn while the orb sits at its raised point, before it slides back
        // down.
        InitOrb();

        p = 0;
        startTime = Time.time;
        while (p < 1)
        {
            p = (Time.time - startTime) / 0.6f;
            if (p > 1)
            {
                p = 1;
            }

            currY = Mathfx.Sinerp(hiddenY, m_startPosition.y, p);
            transform.localPosition = new Vector3(m_startPosition.x, currY, m_startPosition.z);

            yield return 1;
        }

        // Snapping to the rest position removes any offset left from the last frame of the slide.
        transform.localPosition = m_startPosition;
    }
}
