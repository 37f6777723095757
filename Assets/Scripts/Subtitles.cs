using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GALBENO;

//! Handles subtitles (captions) for voice overs.
/*! Subtitles.cs is linked to character dialog lines */
[AddComponentMenu("")]
public class Subtitles : MonoBehaviour
{
	/// <summary>
	/// Set by dialog and movie playback and cleared only by UnlockClick; DialogCoroutine waits on
	/// each line until it is false.
	/// </summary>
	static bool ClickWait = false;
    public float m_subtitleTransitionTime;

	public  StateBool ShowDialog;

	public SubtitleCharacter[] m_characters;
	public GameObject m_subtitleBacking;
	public GUISkin guiskin;
	
	public Rect m_subtitleTextRect;
	
	/// <summary>
	/// Set by the first Awake only; every static entry point dereferences it, so a Subtitles
	/// component must exist before any is called.
	/// </summary>
	private static Subtitles s_instance = null;
	private static Dictionary<string, List<SubtitleLine>> s_subtitles = null;
	/// <summary>
	/// Shared count of running subtitle coroutines across all three kinds; IsPlaying is true while
	/// it is above zero.
	/// </summary>
	private static int m_activeSubtitleCount = 0;
	private float m_alpha = 0f;
    private bool KillHint = false;
    private bool ShowingHint = false;
    public List<GameObject> CharacterSprites;
	
	private string m_text = string.Empty;
	
	// The direction that one line is transitioning to the next in.
	private SubtitleDirection m_direction;
	
	// Used to cancel old displays when a new set of lines are issued.
	private int m_currentTicket = 0;
    
    public static bool IsPlaying { get { return Subtitles.m_activeSubtitleCount > 0; } }


    public static void UnlockClick()
    {
        ClickWait = false;
    }

	static int fakeRandomCounter = 0;
    //NOTE : MAGIC NUMBERS USED IN PSAs
	public static float PlaySubtitle( SubtitledAudio[] sta )
	{
		int last = fakeRandomCounter;
		if ( sta.Length==0)
		{
			return 0f;
		} 
		
		// Picks the clip by counter rather than true randomness; the counter then advances by 1 or
		// 2, since Random.Range with ints excludes the upper bound.
		PlaySubtitle(sta[fakeRandomCounter%sta.Length]);
		fakeRandomCounter += UnityEngine.Random.Range(1,3);
		// Uses the saved index because the counter has already moved; with three clips and last 4,
		// this reads clip 1.
		return sta[last%sta.Length].lines[sta[last%sta.Length].lines.Length-1].endTime;
	}
	
	//! Displays a subtitle in text form on the screen, and tells the audio manager to play voice over.

	public static void PlaySubtitle(SubtitledAudio sta)
	{
		if (sta.audioClip != null)
		{
			AudioManager.PlayVoice(sta.audioClip);
		}
        s_instance.DisplayLines(sta.lines);
	}

	public static void PlayDialog(SubtitledAudio sta)
	{
        ClickWait = true;
        Displaying = true;
		if (sta.audioClip != null)
		{
			AudioManager.PlayVoice(sta.audioClip);
		}
		// Runs on the singleton because a static method cannot start a coroutine itself.
		s_instance.StartCoroutine(DialogCoroutine(sta));
	}

	public static float PlayMovie(SubtitledAudio sta)
	{
		ClickWait = true;
		if(sta.audioClip != null)
		{
			AudioManager.PlayVoice(sta.audioClip);
		}
		s_instance.StartCoroutine(MovieCoroutine(sta));
		// The returned length is the last line's end time, letting callers wait for the whole
		// movie.
		return sta.lines[sta.lines.Length-1].endTime;
	}

	/// <summary>
	/// The coroutine that displays subtitled audio as a movie.
	/// </summary>
	/// <returns>The coroutine.</returns>
	/// <param name="sta">The timings to display text and audio.</param>

	static IEnumerator MovieCoroutine(SubtitledAudio sta)
	{
		//! Grab a ticket so that previous subtitles cancel to be replaced.
		int myTicket = s_instance.GetNewTicket();
		
		float startTime = Time.time;
		float curTime = 0f;
		
		// Every exit path below decrements this once, keeping the count balanced with this
		// increment.
		m_activeSubtitleCount++;

		Color TempColour = Color.white;
		CharacterDialog.Show(sta.ShowBars, false, true);
		CharacterDialog.FadeOutText();

        for (int i = 0; i < sta.lines.Length; i++)
        {

			//! Cancel playback if another line is issued before this one expires. 
			if (s_instance.m_currentTicket != myTicket)
			{
				m_activeSubtitleCount--;
				HintOverlay.Close();
				CharacterDialog.Hide(sta.HideBars, false);
				// Clears the text so a cancelled movie leaves no stale caption behind when the
				// bars hide.
				CharacterDialog.DisplayLine(string.Empty, Color.white);
				if(sta.HideBars)
				{
					// Keeps the coroutine alive for the half-second bar-hide animation before
					// ending.
					yield return new WaitForSeconds(0.5f);
				}
				yield break;
			}
			
			
			//! Wait until the subtitle time.
			while (curTime < sta.lines[i].startTime)
			{
				curTime = Time.time - startTime;
				if(curTime >= sta.lines[i].startTime)
				{
					break;
				}
				
				//! Cancel playback if another line is issued before this one expires. 
				if (s_instance.m_currentTicket != myTicket)
				{
					m_activeSubtitleCount--;
					HintOverlay.Close();
					CharacterDialog.Hide(sta.HideBars, false);
					CharacterDialog.DisplayLine(string.Empty, Color.white);
					if(sta.HideBars)
					{
						yield return new WaitForSeconds(0.5f);
					}
					yield break;
				}
				
				yield return null;
			}
			
			CharacterDialog.DisplayLine(LocalText.Get(Stringx.InterpretEscapeStrings(sta.lines[i].text)), TempColour);
			CharacterDialog.FadeInText();
			
			//! Start the audio now that the subtitles are on the screen.
			if (sta.lines[i].Clip != null)
			{
				AudioManager.PlayVoice(sta.lines[i].Clip);
			}
			
			ClickWait = true;
			
			// Ends the line 0.25 s early so the fade-out finishes by the line's end time; a line
			// with end 3.0 fades from 2.75.
			while (curTime < sta.lines[i].endTime - 0.25f)
			{
				curTime = Time.time - startTime;
				if(curTime >= (sta.lines[i].endTime - 0.25f))
				{
					break;
				}
				
				//! Cancel playback if another line is issued before this one expires. 
				if (s_instance.m_currentTicket != myTicket)
				{
					m_activeSubtitleCount--;
					HintOverlay.Close();
					CharacterDialog.Hide(sta.HideBars, false);
					CharacterDialog.DisplayLine(string.Empty, Color.white);
					if(sta.HideBars)
					{
						yield return new WaitForSeconds(0.5f);
					}
					yield break;
				}
				
				yield return null;
			}
			
			CharacterDialog.FadeOutText();
			
        }
        m_activeSubtitleCount--;
        HintOverlay.Close();
		CharacterDialog.Hide(sta.HideBars, false);
		if(sta.HideBars)
		{
			yield return new WaitForSeconds(0.5f);
		}
	}

    static IEnumerator DialogCoroutine(SubtitledAudio sta)
    {
        // Saved so the halving applied per voiced line below can be undone once the dialog ends.
        float PrevBGMVol = AudioManager.BGMVolume;
        float PrevAMBVol = AudioManager.AmbVolume;
        int myTicket = s_instance.GetNewTicket();

        Color TempColour = Color.white;
        // Reads the first line unguarded, so an empty lines array throws here.
        string curName = sta.lines[0].speaker;

		m_activeSubtitleCount++;
        CharacterDialog.DisplayLine(string.Empty, Color.white);

		CharacterDialog.Show(sta.ShowBars, true, false);
		// Gives the dialog panel half a second to appear before the first speaker is added.
		yield return new WaitForSeconds(0.5f);

		CharacterDialog.AddCharacters(curName);



        for (int i = 0; i < sta.lines.Length; i++)
		{
            // Adds a character only when the speaker changes, so consecutive lines by one speaker
            // reuse the current one.
            if (curName != sta.lines[i].speaker)
            {
                curName = sta.lines[i].speaker;
                CharacterDialog.AddCharacters(curName);
            }

            // Cancel playback if another line has been issued
            if (s_instance.m_currentTicket != myTicket)
            {
                // An early exit here still hides the dialog, restores the music and ambience volumes
                // and clears Displaying.
                m_activeSubtitleCount--;
                CharacterDialog.Hide(sta.HideBars, true);
                AudioManager.BGMVolume = PrevBGMVol;
                AudioManager.AmbVolume = PrevAMBVol;
                Displaying = false;
                yield break;
            }
            
			// Display the subtitle

			if (sta.lines[i].Clip != null)
			{
				CharacterDialog.DisplayLine(LocalText.Get(sta.lines[i].text), TempColour, sta.lines[i].Clip.length);
            }
            else
            {
                
				// Without a clip, the line is shown for a fixed 1.1 s duration.
				CharacterDialog.DisplayLine(LocalText.Get(sta.lines[i].text), TempColour, 1.1f);
            }
			CharacterDialog.FadeInText();
			
            yield return new WaitForSeconds(0.25f);

			// Start the audio now the subtitle is on the screen.
			if (sta.lines[i].Clip != null)
			{
                // Lower the background music while the player is reading the subtitle
                AudioManager.BGMVolume = PrevBGMVol * 0.5f;
                AudioManager.AmbVolume = PrevAMBVol * 0.5f;
				AudioManager.PlayVoice(sta.lines[i].Clip);
			}
			
			ClickWait = true;

            while (ClickWait)
			{
				// Any non-yield-instruction value waits one frame, so this polls ClickWait every
				// frame.
				yield return 5;
			}
			
			CharacterDialog.FadeOutText();

            yield return new WaitForSeconds(0.25f);
        }
		
		AudioManager.StopVoice();
        HintOverlay.Close();
		CharacterDialog.Hide(sta.HideBars, true);
		
		m_activeSubtitleCount--;
		
		AudioManager.BGMVolume = PrevBGMVol;
		AudioManager.AmbVolume = PrevAMBVol;

		yield return new WaitForSeconds(0.5f);
		// Cleared only after the half-second hide so isDisplaying covers the closing animation.
		Displaying = false; 
    }
	private static bool Displaying = false;
	
	public static bool isDisplaying()
	{
		return Displaying;
	}
	
	public static void HaltSubtitle()
	{
		AudioManager.StopVoice();
		s_instance.StopDisplayingLines();
	}

    void DisplayLines(SubtitleLine[] lines)
    {
        // A running standard caption is told to stop, since the new one replaces it on the hint
        // overlay.
        if (ShowingHint)
        { KillHint = true; }
        StartCoroutine(DisplayLinesCoroutine(lines));
    }

    void StopDisplayingLines()
    {
        // Taking a ticket invalidates every running caption coroutine on its next check.
        GetNewTicket();
        m_alpha = 0;
        m_text = string.Empty;
        UpdateDisplay();
        // Also stops a caption coroutine that has not yet compared its ticket.
        KillHint = true;
	}
			
	private int GetNewTicket()
	{
		return ++m_currentTicket;
	}


    IEnumerator DisplayLinesCoroutine(SubtitleLine[] lines)
    {
        // Taken before the first yield, so a later request made in the same frame supersedes this
        // one.
        int myTicket = GetNewTicket();
        float startTime = Time.time;
		m_activeSubtitleCount++;

        // Waits one frame before clearing KillHint, so the kill flag set by DisplayLines reaches
        // the older coroutine first.
        yield return 2;

        KillHint = false;
        ShowingHint = true;
        // Go through all the lines in the current request.
        for (int i = 0; i < lines.Length; i++)
        {
            // Wait until the time when the line should be displayed.
            while (Time.time - startTime < lines[i].endTime)
            {
                m_text = LocalText.Get(lines[i].text);
                float lineProgress = Time.time - startTime - lines[i].startTime;
                float lineLength = lines[i].endTime - lines[i].startTime;

                // Fade in for start of line.
                if (lineProgress < m_subtitleTransitionTime)
                {
                    m_direction = SubtitleDirection.Down;
                    // Alpha ramps 0 to 1 over the transition time; with a 0.5 s transition, 0.25 s
                    // into the line gives 0.5.
                    m_alpha = lineProgress / m_subtitleTransitionTime;
                }
                // Fade out for end of line.
                else if (lineProgress > lineLength - m_subtitleTransitionTime)
                {
					// Only the last line fades upward; earlier lines drop toward the bottom for
					// the next one.
					if(i != lines.Length - 1)
					{
						m_direction = SubtitleDirection.Bottom;
					}
					else
					{
						m_direction = SubtitleDirection.Up;
					}
                    // Mirrors the fade-in at the end; with length 3 and transition 0.5, progress
                    // 2.75 gives alpha 0.5.
                    m_alpha = 1f - ((lineProgress - lineLength + m_subtitleTransitionTime) / m_subtitleTransitionTime);
                }
                // Stay put for middle of line.
                else
                {
                    m_direction = SubtitleDirection.Bottom;
                    m_alpha = 1f;
                }

                UpdateDisplay();

                yield return 1;

                // Cancel playback if another line is issued before this one expires. 
                if (myTicket != m_currentTicket)
                {
                    Debug.Log("New Ticket Was Issued!");
					m_activeSubtitleCount--;
                    yield break;
                }
                if (Application.isLoadingLevel)
                {
                    // A level load resets the count outright, since other coroutines may not get
                    // to decrement it.
                    m_activeSubtitleCount = 0;
                    HintOverlay.Close();
                    yield break;
                }
                if (KillHint)
                {
                    m_activeSubtitleCount--;
                    KillHint = false;
                    yield break;
                }
            }

            // Make the text invisible because it would be rude not to.
            m_direction = SubtitleDirection.Top;
            m_alpha = 0f;


            // If subtitles are continuing, wait until the next subtitle begins.
            if (i < lines.Length - 1)
            {
                while (Time.time - startTime < lines[i + 1].startTime)
                {
                    UpdateDisplay();

                    yield return 1;
                    if (Application.isLoadingLevel)
                    {
                        m_activeSubtitleCount = 0;
                        HintOverlay.Close();
                        yield break;
                    }
                    if (KillHint)
                    {
                        m_activeSubtitleCount--;
                        KillHint = false;
                        yield break;
                    }
                    if (myTicket != m_currentTicket)
                    {
                        Debug.Log("New Ticket Was Issued! (End)");
						m_activeSubtitleCount--;
                        yield break;
                    }
                }
            }
        }
		
		m_activeSubtitleCount--;
		// Clamped because level-load resets and cancellations can push the shared count below
		// zero.
		if (m_activeSubtitleCount < 0)
		{
			Debug.Log("Active sub count dropped below 0, somehow.");
			m_activeSubtitleCount = 0;
		}
        
		UpdateDisplay();
        ShowingHint = false;
    }
    private void UpdateDisplay()
    {
        HintOverlay.ShowHint(m_text, m_alpha, m_direction);
    }

    private void Awake()
    {
		if(s_instance != null)
		{
			Debug.LogWarning("Multiple instances of Subtitles singleton.");
		}
		else
		{
        	// Later duplicates are ignored and only warned about, so the first instance stays in
        	// use.
        	s_instance = this;
		}
    }

    // Use this for initialization
    public void Start()
    {
        UpdateDisplay();
    }
}
