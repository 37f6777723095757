/*
 * Shows the credits list one group at a time and then loads m_exitToLevel. Each m_credits entry is
 * either a plain name or a tab-separated flag prefix and text. The flag letters are b for a break,
 * h for the heading style, l for a LocalText lookup and s for a spoiler. ShowCredits waits
 * m_initialWait, asks FindNextStop for the entries up to the next break, and sets the fade flags
 * and times that OnGUI reads each frame to draw that group fading and sliding. The return button
 * drawn in OnGUI leaves early at any point, including during the initial wait.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu ("GUI/Credits")]
public class Credits : MonoBehaviour
{
    [Localizable] public const string kReturnKey = "return to main menu";

    public string m_exitToLevel;

    public float m_baseDelay;
    public float m_perNameDelay;
    public float m_betweenEntryDelay;

    public GUISkin m_skin;
    public string m_headingStyle;
    public string m_nameStyle;
    public float m_fadeTime;
    public float m_fadeOffset;

    public StateBool m_showSpoilerCreditsVar;

    public float m_initialWait;

    public Rect m_returnButton;

    /// <summary>
    /// An entry with no tab is drawn as an indented name. A break entry ends a group and is never
    /// drawn itself. A break flagged with s counts only while spoilers are shown, so a hidden
    /// spoiler section merges into the group around it.
    /// </summary>
    public static string[] m_credits =
    {
    /* 0 */      "\tVeltalia Games", // name
    /* 1 */      "b\t", // break
    /* 2 */      "hl\tPresident",
    /* 3 */      "Henry Walsh",
    /* 4 */      "b\t",
    /* 5 */      "hl\tExecutive Producer",
    /* 6 */      "Paul Baxter",
    /* 7 */      "b\t",
    /* 8 */      "hl\tProducer",
    /* 9 */      "Nora Whitby",
    /* 10 */      "b\t",
    /* 11 */      "hl\tProject Manager",
    /* 12 */     "Ray Hollis",
    /* 13 */     "b\t",
    /* 14 */     "hl\tMobile Producer",
    /* 15 */     "Owen Pratt",
    /* 16 */     "b\t",
    /* 17 */     "hl\tWriter",
    /* 18 */     "Nora Whitby",
    /* 19 */     "b\t",
    /* 20 */     "hl\tGame Designer",
    /* 21 */     "Tessa Marlow",
    /* 22 */     "b\t",
    /* 23 */     "hl\tLead Programmer",
    /* 24 */     "Victor Hale",
    /* 25 */     "b\t",
    /* 26 */     "hl\tAdditional Programming",
    /* 27 */     "Simon Crane",
    /* 28 */     "Derek Lyle",
    /* 29 */     "Bruno Farris",
    /* 30 */     "Glen Avery",
    /* 31 */    "b\t",
    /* 32 */    "hl\tArt Director",
    /* 33 */    "Ivan Stroud",
    /* 34 */    "b\t",
    /* 35 */    "hl\tLead Artist",
    /* 36 */    "Neil Ashby",
    /* 37 */    "b\t",
    /* 38 */    "hl\tVisual FX Artist",
    /* 39 */    "Wade Pruitt",
    /* 40 */    "Leo Carver",
    /* 41 */    "b\t",
    /* 42 */    "hl\tArt Team",
    /* 43 */    "Wade Pruitt",
    /* 44 */    "Hugo Denton",
    /* 45 */    "Tessa Marlow",
    /* 46 */    "Fiona Keller",
    /* 47 */    "Ruth Calder",
    /* 48 */    "Emil Sorensen",
    /* 49 */    "Clara Wyndham",
    /* 50 */    "Tomas Verde",
    /* 51 */    "Leo Carver",
    /* 52 */    "b\t",
    /* 53 */    "hl\tLocalization",
    /* 54 */    "Fiona Keller",
    /* 55 */    "Ruth Calder",
    /* 56 */    "b\t",
    /* 57 */    "hl\tQuality Assurance",
    /* 58 */    "Grant Mosley",
    /* 59 */    "Philip Rowe",
    /* 60 */    "Martin Oakes",
    /* 61 */    "Colin Ferris",
    /* 62 */    "b\t",
        "hl\t© 2014 Veltalia Games, Inc. All Rights Reserved.",
        "b\t",
    };

    protected bool m_transitioning;
    /// <summary>
    /// These two fields hold the half-open range of entries on screen; m_stopIndex sits on the
    /// break that ended the group.
    /// </summary>
    protected int m_startIndex;
    protected int m_stopIndex;
    protected float m_startTime;
    protected float m_endTime;
    protected bool m_fadeIn;
    protected bool m_fadeOut;

    protected void Start()
    {
        StartCoroutine(ShowCredits());
    }

    protected IEnumerator ShowCredits()
    {
        yield return new WaitForSeconds(m_initialWait);
        // Starting both at -1 makes the first FindNextStop begin at entry 0. The stop then lands
        // on the break at index 1, so the opening group is entry 0 alone.
        m_startIndex = m_stopIndex = -1;

        FindNextStop();

        while (m_startIndex < m_credits.Length)
        {
            // fade in
            m_startTime = Time.time;
            m_endTime = Time.time + m_fadeTime;
            m_fadeOut = false;
            m_fadeIn = true;
            yield return new WaitForSeconds(m_fadeTime);
            // The hold that follows lasts m_baseDelay plus m_perNameDelay for each entry in the
            // range. For example, the group at indices 2 and 3 (a heading and a name) holds for
            // the base delay plus two per-name delays.
            m_fadeIn = false;

            // pause
            yield return new WaitForSeconds(m_baseDelay + m_perNameDelay * (m_stopIndex - m_startIndex));

            // fade out
            m_startTime = Time.time;
            m_endTime = Time.time + m_fadeTime;
            m_fadeOut = true;
            // m_fadeOut stays set through m_betweenEntryDelay. InverseLerp clamps at 1, so OnGUI
            // keeps alpha at 0 until the next group's fade in begins.
            yield return new WaitForSeconds(m_fadeTime + m_betweenEntryDelay);

            FindNextStop();
        }

        // The exit level is loaded only when SkippableLockout.Active is false; otherwise the
        // coroutine simply ends with the last group faded out.
        if ( !SkippableLockout.Active )
        {
            SceneLoader.LoadSceneThroughWhite(m_exitToLevel);
        }
    }

    protected void OnGUI()
    {
        GUI.matrix = Screenx.AdjustedMatrix;

        float alpha;
        float offset;
        if (m_fadeIn)
        {
            // On fade in, alpha rises from 0 to 1 while the offset falls from m_fadeOffset to 0.
            // With an offset of 40, halfway through gives alpha 0.5 and offset 20.
            alpha = Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
            offset = m_fadeOffset * (1.0f - Mathf.InverseLerp(m_startTime, m_endTime, Time.time));
        }
        else if (m_fadeOut)
        {
            // The fade out continues the slide in the same direction, from 0 to -m_fadeOffset,
            // while alpha drops to 0.
            alpha = 1.0f - Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
            offset = -m_fadeOffset * Mathf.InverseLerp(m_startTime, m_endTime, Time.time);
        }
        else
        {
            alpha = 1.0f;
            offset = 0.0f;
        }
        GUI.color = new Color(1.0f, 1.0f, 1.0f, alpha);

        GUILayout.BeginArea(new Rect(200f, offset, 450f, 800f));
        GUILayout.FlexibleSpace();
        for (int i = m_startIndex; i < m_stopIndex; ++i)
        {
            char[] delimeter = { '\t' };
            string[] components = m_credits[i].Split(delimeter);

            if (components.Length == 1)
            {
                GUILayout.BeginHorizontal();
                GUILayout.Space(20f);
                GUILayout.Label(components[0], m_skin.GetStyle(m_nameStyle));
                GUILayout.EndHorizontal();
            }
            else
            {
                GUIStyle style;
                float spaceBefore = 0.0f;
                bool localize = false;

                // Spoiler lines are skipped only when m_showSpoilerCreditsVar is assigned and its
                // Value is false.
                if (components[0].Contains("s") && m_showSpoilerCreditsVar && !m_showSpoilerCreditsVar.Value)
                {
                    continue;
                }

                // An entry without h, such as entry 0 whose prefix is empty, uses the name style
                // with the same 20-unit indent as a bare name.
                if (components[0].Contains("h"))
                {
                    style = m_skin.GetStyle(m_headingStyle);
                }
                else
                {
                    style = m_skin.GetStyle(m_nameStyle);
                    spaceBefore = 20f;
                }

                if (components[0].Contains("l"))
                {
                    localize = true;
                }

                GUILayout.BeginHorizontal();
                if (spaceBefore != 0.0f)
                {
                    GUILayout.Space(spaceBefore);
                }

                if (localize)
                {
                    GUILayout.Label(LocalText.Get(components[1]), style);
                }
                else
                {
                    GUILayout.Label(components[1], style);
                }


                GUILayout.EndHorizontal();
            }
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndArea();

        GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        if (GUI.Button(m_returnButton, LocalText.Get(kReturnKey), m_skin.GetStyle(m_headingStyle)))
        {
            SystemGUI.SetStateStack(new string[0]);
            SceneLoader.LoadSceneThroughWhite(m_exitToLevel);
        }
    }

    protected void FindNextStop()
    {
        m_startIndex = m_stopIndex + 1;
        m_stopIndex = m_startIndex;
        while (m_stopIndex < m_credits.Length)
        {
            char[] delimeter = { '\t' };
            string[] components = m_credits[m_stopIndex].Split(delimeter);

            // A break needs the tab, because a lone "b" splits into one component and is treated
            // as a name. An s-flagged break counts only when m_showSpoilerCreditsVar tests false
            // or its Value is true. If no break qualifies, the stop reaches m_credits.Length and
            // the group runs to the end.
            if (components.Length > 1 && components[0].Contains("b") &&
                (!components[0].Contains("s") || !m_showSpoilerCreditsVar || m_showSpoilerCreditsVar.Value))
            {
                break;
            }

            ++m_stopIndex;
        }
    }
}
