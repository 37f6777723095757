/*
 * Shows a rating prompt in its own scene. ShowTeaser clears the SystemGUI stack, sets the static
 * Showing flag and loads m_teaserScene; OnGUI then draws a box with Not Now and Rate buttons.
 * Either button, or Escape, clears the flag and loads m_returnScene. Awake also registers this
 * object's name and the AndroidShowTeaser method with a Java adapter class, so native code can
 * trigger the teaser.
 */
using UnityEngine;

[AddComponentMenu("GUI/RatingTeaser")]
public class RatingTeaser : MonoBehaviour
{
	[Localizable]
	public const string kNotNowText = "Not Now";
	
	[Localizable]
	public const string kRateText = "Rate";
	
	protected const string kAdapterClass = "com.torreno.primate.LORVOZALibAdapter";
	protected const string kAdapterMethod = "setCallbackNames";
	
	protected static RatingTeaser m_instance;
	
	public TaggedText m_teaserText;
	
	public GUISkin m_skin;
	
	public Rect m_boxRect;
	
	public string m_teaserScene;
	public string m_returnScene;
	
	public static void ShowTeaser()
	{
		// Does nothing if no RatingTeaser is alive; the most recently awakened one is used.
		if (m_instance)
		{
			SystemGUI.SetStateStack (new string[0]);
			
			// Showing is static, so it keeps its value across the scene load that follows.
			Showing = true;
			
			LORVOZALib.FlurryEvent("Rating teaser");

        	SceneLoader.LoadSceneThroughWhite(m_instance.m_teaserScene);
		}
	}
	
	protected static bool Showing { get; set; }
	
	protected void Awake()
	{
		m_instance = this;
		
        // register a callback
        using (AndroidJavaClass jClass = new AndroidJavaClass (kAdapterClass))
        {
            // The object name and the method name let native code address AndroidShowTeaser on
            // this object by name.
            jClass.CallStatic (kAdapterMethod, new object[] {this.name, "AndroidShowTeaser"});
        }
	}
	
	protected void OnDestroy()
	{
		// Clears the instance even when a newer RatingTeaser has replaced it.
		m_instance = null;
	}
	
	protected virtual void Update()
	{
		if (Showing && Input.GetKeyDown (KeyCode.Escape))
		{
			StopShowing();
		}
	}
	
	protected void OnGUI()
	{
		if (Showing)
		{
			GUI.skin = m_skin;
			
			GUI.matrix = Screenx.AdjustedMatrix;
			
			GUILayout.BeginArea(m_boxRect, GUI.skin.box);
			{
				GUILayout.Label (LocalText.Get (m_teaserText.text));
				
				GUILayout.FlexibleSpace ();
				
				GUILayout.BeginHorizontal ();
				{
					// Each button is at least a third of the box width, for example 200 for a
					// 600-wide box, with flexible space pushing the two buttons apart.
					if (GUILayout.Button(LocalText.Get (kNotNowText), GUILayout.MinWidth(m_boxRect.width / 3.0f)))
					{
						LORVOZALib.LogRateMainMenuCanceled();
						StopShowing ();
					}
					
					GUILayout.FlexibleSpace ();
					
					if (GUILayout.Button(LocalText.Get (kRateText), GUILayout.MinWidth(m_boxRect.width / 3.0f)))
					{
						// The return-scene load is started before the rating request is made.
						StopShowing ();
						
						LORVOZALib.RateGameImmediately ();
					}
				}
				GUILayout.EndHorizontal();
			}
			GUILayout.EndArea();
		}
	}
	
	protected void StopShowing()
	{
		Showing = false;
		
        SceneLoader.LoadSceneThroughWhite(m_returnScene);
	}
	
    /// <summary>
    /// The string argument is ignored; any call shows the teaser.
    /// </summary>
    public void AndroidShowTeaser(string unused) {
        ShowTeaser();
    }
}
