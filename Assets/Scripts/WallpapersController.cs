/*
 * Adds an immediate-mode "Set As Wallpaper" button to the PNG viewer, drawn in m_area with
 * m_guiSkin and scaled by Screenx.AdjustedMatrix; pressing it passes the current image's file path
 * to SetWallpapers.Set.
 */
using UnityEngine;

public class WallpapersController : ExternalPNGController
{
    [Localizable]
    public const string kSetAsWallpaperButtonKey = "Set As Wallpaper";
	[SerializeField] protected GUISkin m_guiSkin;
	[SerializeField] protected ScriptableRect m_area;
	
	protected virtual void OnGUI()
	{
		OnGUI_Predisplay();
		GUILayout.BeginArea(m_area);
		GUILayout.BeginHorizontal();
		if(GUILayout.Button(LocalText.Get(kSetAsWallpaperButtonKey), new GUILayoutOption[0]))
		{
			SetWallpaper();
		}
		GUILayout.EndHorizontal();
		GUILayout.EndArea();
	}
	
	protected virtual void OnGUI_Predisplay()
	{
		GUI.skin = m_guiSkin;
		GUI.enabled = true;
		GUI.color = Color.white;
		// The identity TRS leaves AdjustedMatrix unchanged, so only that matrix scales the GUI.
		GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one) * Screenx.AdjustedMatrix;
	}
	
	private void SetWallpaper()
	{
		// Same range check as the base class; an empty folder fails it for any index.
		if(m_currentFileIdx > (NumOfImages-1)) 
		{ 
			Debug.LogError("WallpaperController:DisplayWallpaper() - Index out of range"); 
			return; 
		}
			
		SetWallpapers.Set(m_filePaths[m_currentFileIdx]);
	}
}
