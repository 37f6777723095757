/*
 * Shows one image at a time from a folder under the streaming assets path on this object's
 * renderer, with an "n / total" counter drawn by immediate-mode GUI. Awake collects the folder's
 * .png paths, or its .jpg paths if there are no .png files, and turns their separators into
 * forward slashes. NextItem and PreviousItem move a wrapping index and set a dirty flag. The next
 * Update sees the flag, loads the file into a fresh texture and rebuilds the counter text, so at
 * most one file is read per frame however many calls come in.
 */
using UnityEngine;
using System.IO;

public class ExternalPNGViewer : MonoBehaviour
{
    #region Inspector Fields
	[SerializeField] protected Renderer						m_renderer;
	[SerializeField] protected string						m_folderName;				
	[SerializeField] protected GUISkin						m_guiSkin;
	[SerializeField] protected ScriptableRect               m_numImagesRect;
    #endregion

    #region Private/Protected Fields
	protected bool m_bUpdate; 
	protected string[]	m_filePaths;
	protected int			m_currentFileIdx;

	private string m_numImagesDisplay;
	private Texture2D m_loadedTexture;
    #endregion

	#region Public Properties and Functions
    public int NumOfImages
    {
        get { return m_filePaths.Length; }
    }
    #endregion

	#region Private/Protected Functions
	protected void Awake()
	{	
		ParseAllFiles();
	}

	protected void ParseAllFiles()
	{
		string path = Paths.StreamingAssetsPath + Path.DirectorySeparatorChar + m_folderName;
		m_filePaths = Directory.GetFiles(path, "*.png");

		//no pngs, try jpg
		if (m_filePaths.Length == 0)
		{
			m_filePaths = Directory.GetFiles(path, "*.jpg");
		}

		// Each path is logged and has its backslashes replaced, so "C:\a\b.png" is stored as
		// "C:/a/b.png".
		for (int i = 0; i < NumOfImages; i++) //fix up path seperator since C:\ looks pretty weird in some URLs
		{
			m_filePaths[i] = m_filePaths[i].Replace("\\", "/");
			Debug.Log(m_filePaths[i]);
		}
	}

	void Start()
	{
		m_bUpdate = true;
	}

	void Update()
	{
		if (m_bUpdate)
		{
			DisplayImage();
			m_bUpdate = false;
		}
	}

	protected void DisplayImage()
	{
		// An index past the end is only logged, so the texture and the counter stay as they were.
		if (m_currentFileIdx > NumOfImages - 1)
		{
			Debug.LogError("ExternalPNGViewer:DisplayImage() - Index out of range");
			return;
		}

		// If the file has since gone, the old texture stays on screen but the counter below is
		// still updated.
		if (File.Exists(m_filePaths[m_currentFileIdx]))
		{
			// LoadImage replaces the 2x2 starting size with the decoded image's own size.
			Texture2D texture = new Texture2D(2, 2, TextureFormat.ARGB32, false);
			texture.LoadImage(File.ReadAllBytes(m_filePaths[m_currentFileIdx]));
			texture.wrapMode = TextureWrapMode.Clamp;
			// A new texture is made on every change, and the previous one is destroyed here.
			m_renderer.material.mainTexture = texture;
			if (m_loadedTexture != null)
			{
				Destroy(m_loadedTexture);
			}
			m_loadedTexture = texture;
		}

		// The counter is 1-based: index 0 of 5 files shows "1 / 5".
		m_numImagesDisplay = (m_currentFileIdx + 1).ToString() + " / " + NumOfImages;
	}

	// Index control stuff
	public void NextItem()
	{
		m_currentFileIdx++;
		if(m_currentFileIdx > NumOfImages -1)
		{
			m_currentFileIdx = 0;
		}

		m_bUpdate = true;
	}
	public void PreviousItem()
	{
		m_currentFileIdx--;
		if(m_currentFileIdx < 0)
		{
			m_currentFileIdx = NumOfImages-1;
		}

		m_bUpdate = true;
	}

	protected string GetCurrentFilePath()
	{
		if(m_currentFileIdx > NumOfImages -1)
		{
			Debug.LogError("ExternalPNGViewer:GetCurrentFilePath() - Index out of range");
			return string.Empty;
		}

		return m_filePaths[m_currentFileIdx];
	}
	// end index controls

    void OnGUI()
    {
        OnGUI_Predisplay();
        DrawGUI();
    }

    protected virtual void DrawGUI()
	{
		GUILayout.BeginArea(m_numImagesRect);
		GUILayout.BeginHorizontal();

		Color oldColor = GUI.color;
		GUI.color = Color.black;
		GUILayout.Label(m_numImagesDisplay);
		GUI.color = oldColor;
        
        GUILayout.EndHorizontal();
		GUILayout.EndArea();

	}

    protected virtual void OnGUI_Predisplay()
    {
        GUI.skin = m_guiSkin;
        GUI.enabled = true;
        GUI.color = Color.white;
        // A TRS with zero position, identity rotation and unit scale is the identity matrix, so
        // GUI.matrix ends up equal to Screenx.AdjustedMatrix.
        GUI.matrix = Matrix4x4.TRS(Vector3.zero, Quaternion.identity, Vector3.one) * Screenx.AdjustedMatrix;
    }
    #endregion
}
