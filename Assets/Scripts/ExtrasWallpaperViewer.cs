/*
 * Adds Set and Save buttons to the PNG viewer, drawn after the base GUI inside
 * m_setWallpaperButtonRect. In the demo build either button only shows an unavailable notice.
 * Otherwise each button asks for confirmation and then copies the shown file,
 * m_filePaths[m_currentFileIdx], to "Wallpapers". Set also applies that file as the wallpaper.
 */
using UnityEngine;

public class ExtrasWallpaperViewer : ExternalPNGViewer
{
	[Localizable]
	public const string kSetWallpaperButtonKey = "Set";
	[Localizable]
	public const string kSaveWallpaperButtonKey = "Save";
	[Localizable]
	public const string kSetConfirmationMessageKey = "Are you sure you want to copy the wallpaper to your Documents folder and set it?";
	[Localizable]
	public const string kSaveConfirmationMessageKey = "Are you sure you want to copy the wallpaper to your Documents folder?";
	[Localizable]
	public const string kContentUnavailableKey = "Content not available in demo version";

	[SerializeField] 
	private OptionBool  m_isCEDemo;

	[SerializeField]
	protected ScriptableRect m_setWallpaperButtonRect;

	protected override void DrawGUI()
	{
		base.DrawGUI();
		GUILayout.BeginArea( m_setWallpaperButtonRect);
		GUILayout.BeginHorizontal();
		if(GUILayout.Button(LocalText.Get(kSetWallpaperButtonKey)))
		{
			SetWallpaper();
		}			
		if(GUILayout.Button(LocalText.Get(kSaveWallpaperButtonKey)))
		{
			SaveWallpaper();
		}		
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	private void SetWallpaper()
	{
		if(m_isCEDemo.Value)
		{
			AcknowledgeMessageWindow.Show(LocalText.Get(kContentUnavailableKey), false);
		}
		else
		{
			ConfirmMessageWindow.Show(LocalText.Get(kSetConfirmationMessageKey), OnConfirmSetFunction);
		}
	}			
			
	private void OnConfirmSetFunction()
	{
		// The index is read when the confirmation callback runs, not when the button was pressed.
		ExtrasFileCopier.CopyFile(m_filePaths[m_currentFileIdx], "Wallpapers");
		// SetWallpapers.Set receives the same source path that was just passed to CopyFile.
		SetWallpapers.Set(m_filePaths[m_currentFileIdx]);
	}
	
	private void SaveWallpaper()
	{
		if(m_isCEDemo.Value)
		{
			AcknowledgeMessageWindow.Show(LocalText.Get(kContentUnavailableKey), false);
		}
		else
		{
			ConfirmMessageWindow.Show(LocalText.Get(kSaveConfirmationMessageKey), OnConfirmSaveFunction);
		}
	}
			
	private void OnConfirmSaveFunction()
	{
		ExtrasFileCopier.CopyFile(m_filePaths[m_currentFileIdx], "Wallpapers");
	}
}	
