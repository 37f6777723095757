using UnityEngine;
using System.Collections;

[AddComponentMenu("GUI/Title Screen")]
public class TitleScreenLauncher : MonoBehaviour
{
    #region Vars
    [Localizable]
    public const string kCopyrightKey = "© 2014 PellaRa Games, Inc. PellaRa and the\nBig Fish logo are trademarks of PellaRa Games, Inc.";

    [Localizable]
    public const string kAltCopyrightKey = " © 2014 Veltalia Games, Inc. All Rights Reserved.";

    [SerializeField]
    private float m_delayBeforeMenuAppears;

    public Rect m_copyrightRect;

	private int m_GCLoginState = 0;

	[SerializeField] private bool m_isInMainMenu = true;
	private bool m_showFuseboxxStartupAd = true;

    #endregion


    #region Mono

    private void Awake()
    {
        GALDEVEXLoadingScreen.SetEnable(false);
    }
    
    /// <summary>
    /// Coroutine start; when m_isInMainMenu is false it ends at once and never opens the main menu.
    /// </summary>
    private IEnumerator Start()
    {

        if (m_isInMainMenu)
        {
            yield return new WaitForSeconds(m_delayBeforeMenuAppears);
            SystemGUI.StartMainMenu();
            GameGUIManager.Visible = false;
        }
    }

    public void OnGUI()
    {
        // A full-screen area with flexible space above the label keeps the text at the bottom
        // edge.
        GUILayout.BeginArea( new Rect(0.0f,0.0f,Screen.width, Screen.height) );

        GUILayout.BeginVertical();
        GUILayout.FlexibleSpace();

        GUILayout.Label( LocalText.Get(kAltCopyrightKey), SystemGUI.GetGUISkin().GetStyle( "BusinessLabel2" ) );

        GUILayout.EndVertical();

        GUILayout.EndArea();
    }
  

    /// <summary>
    /// State 0 chooses the path, and state 1 waits for ProfileManager.CurrentProfile before logging
    /// in. State 255 is never left, so its checks repeat every frame.
    /// </summary>
    public void Update()
    {
        switch (m_GCLoginState)
        {
            case 0:
                // if this game doesn't run under GC, let the rest of the thing sleep
                if (!GALDEVEXAmazon.IsAvailable())
                {
                    ++m_GCLoginState;
                }
                else
                {
                    // When GALDEVEXAmazon is available the login step is skipped and the ad step is
                    // entered directly.
                    m_GCLoginState = 255;
                }
                break;

            case 1:
                // wait for the profiles to be loaded
                if (ProfileManager.CurrentProfile != null)
                {
                    GALDEVEX_Bridge.LogInGameCenterAtApplicationStart();
                    m_GCLoginState = 255;
                }
                break;
            case 255:
                // Add Fuseboxx On Startup

                if( !GALDEVEXFuseboxx.Instance )
                {
                    break;
                }

                // The flag is cleared just before the ad is shown, so ShowStartupAd runs at most
                // once per component.
                if( m_showFuseboxxStartupAd )
                {
                    if( GALDEVEXFuseboxx.Instance.DidReceivedGameConfiguration() == true )
                    {
                        m_showFuseboxxStartupAd = false;
                        GALDEVEXFuseboxx.Instance.ShowStartupAd();
                    }
                }
                break;
        }
    }
    #endregion
}
