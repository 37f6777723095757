/// <summary>
/// Pauses the game when the application loses focus or is paused, and resumes it on request. The
/// focus and pause callbacks start _PauseGame, which pushes the "pause" GUI state, waits for the
/// GUI transition, then stops time and audio. UnpauseGame only sets a flag; Update turns it into
/// _UnpauseGame, which restores time and audio, pops the state and waits out the transition. All
/// state is static, shared by every instance and read by Pause through IsPaused.
/// </summary>
public class FocusWatch : UnityEngine.MonoBehaviour
{
    /// <summary>
    /// False until AllowPause is called or a SystemGUI mode first becomes current; nothing here
    /// sets it back to false.
    /// </summary>
    private static bool s_canPause = false;
    private static bool s_mustUnpause = false;
    private static bool m_pause = false;

    public static void AllowPause()
    {
        s_canPause = true;
    }
    public static void UnpauseGame()
    {
        s_mustUnpause = true;
    }
    public static bool IsPaused()
    {
        return m_pause;
    }

    void Start()
    {
        UnityEngine.Application.runInBackground = true;
    }

    void Update()
    {
        // Keeps the game running in the background only while windowed.
        UnityEngine.Application.runInBackground = !UnityEngine.Screen.fullScreen;

        if (!s_canPause && SystemGUI.GetCurrentMode() != null)
        {
            s_canPause = true;
        }

        // Update has to handle unpausing so we can delay the unpausing until after the subtitles re-appear.
        // Otherwise, the subtitles barely appear and vanish.
        if (s_mustUnpause)
        {
            s_mustUnpause = false;
            if (m_pause)
            {
                StartCoroutine(_UnpauseGame());
            }
        }
    }

    void OnApplicationFocus(bool focus)
    {
        // No pause on the title, paywall or rate-game scenes, or while either ad service is
        // showing.
        if (!focus && s_canPause && !GALDEVEXChartboost.IsShowingInterstitial() && !GALDEVEXFuseboxx.ShowingAds && UnityEngine.Application.loadedLevelName != "title" && UnityEngine.Application.loadedLevelName != GALDEVEXPaywall.SceneName && UnityEngine.Application.loadedLevelName != "RateGame")
        {
            StartCoroutine(_PauseGame());
        }
    }

    void OnApplicationPause(bool pause)
    {
        if (pause && s_canPause && !GALDEVEXChartboost.IsShowingInterstitial() && !GALDEVEXFuseboxx.ShowingAds && UnityEngine.Application.loadedLevelName != "title" && UnityEngine.Application.loadedLevelName != GALDEVEXPaywall.SceneName && UnityEngine.Application.loadedLevelName != "RateGame")
        {
            StartCoroutine(_PauseGame());
        }
    }

    private System.Collections.IEnumerator _UnpauseGame()
    {
        if (!m_pause)
        {
            yield break;
        }
        m_pause = false;
        UnityEngine.Time.timeScale = 1.0f;
        UnityEngine.AudioListener.pause = false;
        SystemGUI.PopState();
        while (!m_pause && SystemGUI.IsTransitioning)
        {
            yield return null;
        }
        // Balances the SkippableLockout.Add in _PauseGame; the early exits on m_pause keep the two
        // paired.
        SkippableLockout.Subtract();
    }

    private System.Collections.IEnumerator _PauseGame()
    {
        if(m_pause)
        {
            yield break;
        }
        m_pause = true;
        SystemGUI.PushState("pause");
        SkippableLockout.Add();
        while(m_pause && SystemGUI.IsTransitioning)
        {
            yield return null;
        }

        // If an unpause arrived during the transition, time and audio are left running.
        if(m_pause)
        {
            UnityEngine.AudioListener.pause = true;
            UnityEngine.Time.timeScale = 0;
        }

        yield return null;
    }
}
