/*
 * Shows a button that opens a web address taken from the first line of a text file in the
 * streaming-assets folder, and removes itself when that file is missing. Start fades the sprite in
 * from no UV to its saved UV over half a second. Update lets the hover glow run only in the
 * "mainmenu" GUI mode. OnInputUp reads the address, checks it and opens it.
 */
using UnityEngine;
using System;

[RequireComponent (typeof(BoxCollider))]
public class BuyStratGuideButton : MonoBehaviour 
{
	public const string kUrlFilePath = "BuyStratGuideURL.txt";
	public HoverGlow m_hoverGlow = null;
	
	private void Start()
	{
		string filePath = System.IO.Path.Combine(Paths.StreamingAssetsPath, kUrlFilePath);
		System.IO.FileInfo file = new System.IO.FileInfo(filePath);
		if (!file.Exists)
		{
			Destroy(gameObject);
		}
		Sprite s = gameObject.GetComponent<Sprite>();
		SpriteUV savedUV = s.GetSpriteUV();
		s.SetSpriteUV(null);
		renderer.enabled = true;
		s.FadeToSpriteUV(savedUV, 0.5f);
	}
	
	public void Update()
	{
		if( SystemGUI.GetCurrentMode() == "mainmenu")
		{
			m_hoverGlow.CanGlow = true;
		}
		else
		{
			m_hoverGlow.CanGlow = false;
		}
	}
		
	public void OnInputUp()
	{
		string filePath = System.IO.Path.Combine(Paths.StreamingAssetsPath, kUrlFilePath);
		System.IO.FileInfo file = new System.IO.FileInfo(filePath);
		if (!file.Exists)
		{
			Debug.Log("No URL file found at: " + filePath);
			return;
		}
		try
		{
			System.IO.StreamReader sr = file.OpenText();
			string url = sr.ReadLine();
			sr.Close();
			Uri uri = new Uri(url);
			// The check looks for "http" anywhere in the scheme, so both http and https pass and
			// schemes such as file are rejected.
			if(uri.Scheme.IndexOf("http")<0)
			{
				Debug.LogWarning("URL found, but is not a web address.");
				return;
			}
			if (Application.isEditor)
			{
				Debug.Log("Not going to URL because you're in the editor.");
			}
			else
			{
				Debug.Log("Going to URL: " + url);
				Application.OpenURL(url);
			}
		}
		catch(Exception e)
		{
			Debug.LogWarning("URL file found, but there was a problem: " + e);
		}
	}
}
