/*
 * Plays subtitled audio, a movie or a dialog depending on the first entry's Type, then waits for
 * it to end. Lines flagged annoying are dropped when one played within the last eight seconds or a
 * subtitle is still playing.
 */
using UnityEngine;
using System;
using System.Collections;

[AddComponentMenu( "" )]
public class SubtitleAction : Action
{
	public const float m_annoyingTimeout = 8.0f;

	public SubtitledAudio[] m_subtitle;
	public bool m_annoying;
	/// <summary>
	/// Starts one timeout in the past, so an annoying line can play at once: at realtime 0, 0 &lt;
	/// -8 + 8 is false.
	/// </summary>
	protected float m_lastPlayed = -m_annoyingTimeout;
	protected int LastIndex = -1;
	
	public override string ActionName
	{
		get
		{
			return "Play Subtitle";
		}
	}

	protected override IEnumerator _StartAction( ActionProcessor processor )
	{
		if ( m_subtitle == null || m_subtitle.Length == 0 || m_subtitle[ 0 ] == null )
		{
			yield break;
		}
		
		// don't repeat and speak over yourself w/ annoying dialogue
		if ( m_annoying && 
			 ( Time.realtimeSinceStartup < m_lastPlayed + m_annoyingTimeout || 
			   Subtitles.IsPlaying ) )
		{
			yield break;
		}
		
		float Length = 0.0f;
		switch ( m_subtitle[ 0 ].Type )
		{
			case SubtitleType.Standard:
			{
				// Bottom-positioned entries with no audio and both bar flags set get every line's
				// endTime forced to 5 seconds across all entries.
				if ( m_subtitle[ 0 ].DisplayPosition == SubtitlePosition.Bottom
				     && m_subtitle[ 0 ].audioClip == null
				     && m_subtitle[ 0 ].ShowBars 
				     && m_subtitle[ 0 ].HideBars )
				{
					// override duration times on all components because we will be using event timing		
					for ( int i = 0; i < m_subtitle.Length; ++i )
					{
						if(null != m_subtitle[ i ])
						{
							for ( int j = 0; j < m_subtitle[ i ].lines.Length; ++j )
							{
								m_subtitle[ i ].lines[ j ].endTime = 5.0f;
							}
						}
					}
				}
			
				Length = Subtitles.PlaySubtitle( m_subtitle );
				break;
			}
			case SubtitleType.Movie:
			{
				Length = Subtitles.PlayMovie( m_subtitle[ 0 ] );
				break;
			}
			case SubtitleType.Dialog:
			{
				Subtitles.PlayDialog( m_subtitle[ 0 ] );
				break;
			}
		}
		
		// Uses realtimeSinceStartup, as the annoying check does, so the timeout is unaffected by
		// Time.timeScale.
		m_lastPlayed = Time.realtimeSinceStartup;

		// give the subtitle a moment to visibly appear
		if(m_subtitle[0].Type == SubtitleType.Dialog)
		{
			// Dialogs wait one second, then until CharacterDialog stops speaking; m_skipping does
			// not end this wait.
			yield return new WaitForSeconds(1.0f);
			while(CharacterDialog.Speaking())
			{
				yield return 1;
			}
		}
		else
		{
			// Other types wait Length seconds of game time, or until SkipWhilePlaying sets
			// m_skipping.
			float endTime = Time.time + Length;
			while ( Time.time < endTime && !m_skipping )
			{
				yield return 1;
			}
		}
		m_skipping = false;
	}
	
	/// <summary>
	/// Skipping after play only halts the subtitle, while skipping during play also ends the wait
	/// loop.
	/// </summary>
	public override void SkipPostPlay( ActionProcessor processor )
	{
		Subtitles.HaltSubtitle();
	}

	public override void SkipWhilePlaying( ActionProcessor processor )
	{
		m_skipping = true;
		Subtitles.HaltSubtitle();
	}
}
