/*
 * Lists the PNG files in a named folder under the streaming assets path at Awake and shows one at
 * a time on a renderer, loading it from disk into a new texture. NextPage and PreviousPage wrap
 * the index and only set m_update; Update does the load on its next run, so several calls in one
 * frame load one image. Subclasses read m_filePaths and m_currentFileIdx directly.
 */
using UnityEngine;
using System.IO;

public class ExternalPNGController : MonoBehaviour 
{
	protected bool m_update = false;
	protected string[] m_filePaths;
	protected int m_currentFileIdx = 0;
	private Texture2D m_loadedTexture;
	
	[SerializeField] protected Renderer m_renderer;
	[SerializeField] protected string m_folderName;
	
	public int NumOfImages { 
		get {
			return m_filePaths.Length;
		}
	}
	
	protected void Awake()
	{
		ParseAllFiles();
	}
	
	protected void ParseAllFiles()
	{
		string path = Paths.StreamingAssetsPath + Path.DirectorySeparatorChar + m_folderName;
		// Directory.GetFiles throws if the folder doesn't exist, and lists files in whatever order
		// the file system returns.
		m_filePaths = Directory.GetFiles(path, "*.png");
		for(int i = 0 ; i < (NumOfImages-1); i++)
		{
			m_filePaths[i] = m_filePaths[i].Replace(@"\", @"/");
			Debug.Log(m_filePaths[i]);
		}
	}
	
	void Start()
	{
		m_update = true;
	}
	
	void Update()
	{
		if(m_update)
		{
			DisplayImage();
		}
	}
	
	protected void DisplayImage()
	{
		m_update = false;
		// An empty folder makes every index out of range, since NumOfImages - 1 is -1.
		if(m_currentFileIdx > (NumOfImages-1)) 
		{ 
			Debug.LogError("ExternalPNGController:DisplayImage() - Index out of range"); 
			return; 
		}
				
		if (File.Exists(m_filePaths[m_currentFileIdx]))
		{	
			Debug.Log("Found File!");
			// The 2x2 size is only a start; LoadImage resizes the texture to the PNG's own
			// dimensions.
			Texture2D tex = new Texture2D(2,2, TextureFormat.ARGB32, false);
			tex.LoadImage(File.ReadAllBytes(m_filePaths[m_currentFileIdx]));
			tex.wrapMode = TextureWrapMode.Clamp;
			m_renderer.material.mainTexture = tex as Texture;
			// The previous page's texture is destroyed, as nothing shows it any more.
			if (m_loadedTexture != null)
			{
				Destroy(m_loadedTexture);
			}
			m_loadedTexture = tex;
		}
	}
	
	public void NextPage()
	{
		m_currentFileIdx++;
		// E.g. with 3 files, index 2 becomes 3 and wraps to 0.
		if(m_currentFileIdx > (NumOfImages-1)) { m_currentFileIdx = 0; }
		
		m_update = true;
	}
	
	public void PreviousPage()
	{
		m_currentFileIdx--;
		// E.g. with 3 files, index 0 becomes -1 and wraps to 2.
		if(m_currentFileIdx < 0) { m_currentFileIdx = NumOfImages-1; }
		
		m_update = true;
	}
	
	protected string GetCurrentFilePath()
	{
		if(m_currentFileIdx > (NumOfImages-1)) 
		{ 
			Debug.LogError("ExternalPNGController:GetCurrentFilePath() - Index out of range"); 
			return string.Empty; 
		}
		
		return m_filePaths[m_currentFileIdx];
	}
	
}
