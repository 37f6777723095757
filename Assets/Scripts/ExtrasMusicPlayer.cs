/*
 * Draws a GUI window that lists music tracks, each row with a localized title, a Play/Stop toggle
 * and a Save button. At most one entry plays at a time through AudioManager's background music:
 * starting another track cancels the current one first, and destroying the component stops it.
 * Save shows an unavailable notice in the demo build. Otherwise it stores the row index and asks
 * for confirmation. On confirmation the matching mp3 is found under the streaming-assets folder
 * and copied to "Music" by ExtrasFileCopier.
 */
using UnityEngine;
using System;
using System.IO;


public class ExtrasMusicPlayer : MonoBehaviour
{
	[Localizable]
	public const string kMusicPlayKey = "Play";
	[Localizable]
	public const string kMusicStopKey = "Stop";
	[Localizable]
	public const string kSaveKey = "Save";
	[Localizable]
	public const string kSaveConfirmationMessageKey = "Are you sure you want to copy the music to your Documents folder?";
	[Localizable]
	public const string kContentUnavailableKey = "Content not available in demo version";

	[SerializeField]
	private ExtrasMusicPlayerEntry[] m_playerEntries;
	[SerializeField]
	private GUISkin		m_guiSkin;
	[SerializeField]
	private ScriptableRect	m_musicPlayerRect;
	
	[SerializeField]
	private OptionBool m_isCEDemo;
	[SerializeField]
	private string		m_folderName;
	
	private ExtrasMusicPlayerEntry	m_entryPlaying = null;
	/// <summary>
	/// Row waiting for save confirmation, or -1 when none is pending. A second Save press before
	/// confirming overwrites it.
	/// </summary>
	private int						m_indexToSave = -1;
	
	private void OnGUI()
	{
		OnGUI_Predisplay();
		
		GUILayout.BeginArea( m_musicPlayerRect, GUI.skin.GetStyle("Window") );
		int i = 0;
		foreach(ExtrasMusicPlayerEntry playerEntry in m_playerEntries)
		{
			GUILayout.BeginHorizontal();
			GUILayout.Label(LocalText.Get(playerEntry.m_songTitle.text));
			if (playerEntry == m_entryPlaying)
			{
				if(GUILayout.Button(LocalText.Get(kMusicStopKey)))
				{
					AudioManager.CancelBGM(m_entryPlaying.m_songToPlay);
					m_entryPlaying = null;
				}
			}
			else if(GUILayout.Button(LocalText.Get(kMusicPlayKey)))
			{
				if (m_entryPlaying != null)
				{
					AudioManager.CancelBGM(m_entryPlaying.m_songToPlay);
				}
				m_entryPlaying = playerEntry;
				AudioManager.PlayBGM(m_entryPlaying.m_songToPlay, 10);
			}
			if (GUILayout.Button(LocalText.Get(kSaveKey)))
			{
				SaveMusic(i);
			}
			GUILayout.EndHorizontal();
			// i tracks the position in m_playerEntries, so SaveMusic receives the index that
			// OnConfirmSaveFunction later uses to look up the clip.
			++i;
		}
		GUILayout.EndArea();
	}
	
	private void OnGUI_Predisplay()
	{
		GUI.skin = m_guiSkin;
		GUI.enabled = true;
		GUI.color = Color.white;
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one)*Screenx.AdjustedMatrix;
	}
	
	private void OnDestroy()
	{
		if (m_entryPlaying != null)
		{
			AudioManager.CancelBGM(m_entryPlaying.m_songToPlay);
			m_entryPlaying = null;
		}
	}
	
	private void SaveMusic( int indexToSave )
	{
		if(m_isCEDemo.Value)
		{
			AcknowledgeMessageWindow.Show(LocalText.Get(kContentUnavailableKey), false);
		}
		else
		{
			m_indexToSave = indexToSave;
			ConfirmMessageWindow.Show(LocalText.Get(kSaveConfirmationMessageKey), OnConfirmSaveFunction);
		}
	}
			
	private void OnConfirmSaveFunction()
	{
		string pathToClip = GetPathToClip(m_playerEntries[m_indexToSave].m_songToPlay);
		if (string.IsNullOrEmpty(pathToClip))
		{
			Debug.LogWarning("Could not find path to music track");
			return;
		}
		
	   	Debug.Log("******** Copying file to Documents folder: " + pathToClip);
		ExtrasFileCopier.CopyFile(pathToClip, "Music");
		m_indexToSave = -1;
	}
	
	private string GetPathToClip(AudioClip clip)
	{
		string fullPath = Paths.StreamingAssetsPath + Path.DirectorySeparatorChar + m_folderName;
		// Only files named exactly after the clip plus ".mp3" in that folder match.
		string[] filesInFolder = Directory.GetFiles(fullPath, clip.name + ".mp3");

		// Zero matches and several matches both return empty, which OnConfirmSaveFunction reports
		// as not found.
		if (filesInFolder.Length != 1)//if we don't find a unique file
		{
			return string.Empty;
		}
		// Backslashes become forward slashes, e.g. C:\Game\Music\Theme.mp3 becomes
		// C:/Game/Music/Theme.mp3.
		return filesInFolder[0].Replace("\\","/");
	}
}

[System.Serializable]
public class ExtrasMusicPlayerEntry
{
	public TaggedText	m_songTitle;
	public AudioClip	m_songToPlay;
}
