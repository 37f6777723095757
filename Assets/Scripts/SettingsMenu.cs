/*
 * Draws the options window for the "settings" GUI state and writes each control straight into the
 * static audio, screen, input and difficulty stores. Awake adds an Options button to each
 * signed-up menu. Pressing that button resets the tab to Settings and pushes "settings", and
 * DrawGUI then runs on each GUI pass. A static tab index chooses between the volume and handedness
 * page and the difficulty page, and DifficultyModeActive keeps the two in step. The OK button
 * saves the settings and the current profile, pops the state and then runs any pending StartGame
 * callback once.
 */
using UnityEngine;

public class SettingsMenu : SystemGUIModule
{
    public delegate void StartGameAction();
    /// <summary>
    /// One-shot static callback: the OK button invokes it after saving and popping the state, then
    /// sets it to null, so each assignment runs at most once.
    /// </summary>
    public static StartGameAction StartGame { get; set; }

    #region Vars
    /// <summary>
    /// Each constant below is the key passed to LocalText.Get to fetch the string that is
    /// displayed.
    /// </summary>
    [Localizable]
    public const string kOptionsKey = "Options";
    [Localizable]
    public const string kSettingsKey = "Settings";
    [Localizable]
    public const string kDifficultyKey = "Difficulty";
    [Localizable]
    public const string kMusicVolumeKey = "Music Volume";
    [Localizable]
    public const string kVoiceVolumeKey = "Voice Volume";
    [Localizable]
    public const string kEffectsVolumeKey = "Effects Volume";
    [Localizable]
    public const string kBrightnessKey = "Brightness";
    [Localizable]
    public const string kFullscreenKey = "Full Screen";
    [Localizable]
    public const string kWidescreenKey = "Widescreen";
    [Localizable]
    public const string kCustomCursorKey = "Custom Cursor";
    [Localizable]
    public const string kCasualDifficultyKey = "Casual";
    [Localizable]
    public const string kAdvancedDifficultyKey = "Advanced";
    [Localizable]
    public const string kCustomDifficultyKey = "Custom";
    [Localizable]
    public const string kTutorialsEnabledKey = "Tutorial";
    [Localizable]
    public const string kHintTimeKey = "Hint Time";
    [Localizable]
    public const string kSkipTimeKey = "Skip Time";
    [Localizable]
    public const string kGlintTimeKey = "Glint Time";
    [Localizable]
    public const string kCopyrightKey = "© 2014 Veltalia Games and PellaRa Games, Inc. All Rights Reserved.";
    [Localizable]
    public const string kPellaRaCopyrightKey = "PellaRa Games and the PellaRa Games logo are trademarks of PellaRa Games, Inc.";
    [Localizable]
    public const string kLefthandedKey = "Left-handed Mode";
    [Localizable]
    public const string kOkKey = "Ok";
	[Localizable]
	public const string kSupportKey = "Support";

    public const string kAndroidSupportURL = "http://support.example/help/index.html?rn=1873";

    /// <summary>
    /// Width handed to SystemGUI.StartFlexibleCenteredBox for the window.
    /// </summary>
    [SerializeField]
    protected float m_width;

    /// <summary>
    /// Offsets and size for the version label: x is measured leftward from the right edge of the
    /// last layout rect, and y downward from its top (see DrawVersionInfo).
    /// </summary>
    [SerializeField]
    protected ScriptableRect m_versionRect;

    /// <summary>
    /// Every menu the Options button is added to, each with its own draw order; Awake walks this
    /// array.
    /// </summary>
    [SerializeField]
    protected SystemGUIMenuSignup[] m_menus;

    /// <summary>
    /// Local copy of DifficultyManager.s_customCursor, re-read at the start of each cursor toggle
    /// draw.
    /// </summary>
    protected bool CustomCusors = new bool();

    [SerializeField]
    protected AudioClip[] m_voiceVolumeFeedback;

    [SerializeField]
    protected AudioClip[] m_SFXVolumeFeedback;

    protected AudioSource m_voiceFeedbackSource;

    protected AudioSource m_sfxFeedbackSource;

    /// <summary>
    /// Played by DrawVolumeControls when a slider changes, at the new volume of that channel.
    /// </summary>
    public AudioClip m_adjustVolumeNoise;
	
    /// <summary>
    /// Cache for VersionString; null until it is first read.
    /// </summary>
    protected string m_versionString;

    /// <summary>
    /// Selected tab: 0 is Settings and 1 is Difficulty, matching the order of
    /// m_optionToolbarStrings. It is static, so every instance shares it and it survives reopening
    /// the window unless Button resets it.
    /// </summary>
    protected static int s_optionToolbarIndex;

    private static bool s_bDifficultyModeActive = false;

    protected string[] m_optionToolbarStrings;

    /// <summary>
    /// 0 is Casual, 1 Advanced, 2 Custom; recomputed from DifficultyManager on every draw of the
    /// preset toolbar.
    /// </summary>
    protected int m_difficultyPresetIndex;

    protected string[] m_difficultyPresetStrings;
    #endregion

    /// <summary>
    /// Setting this also moves the tab index to 1 for true or 0 for false, so callers can switch
    /// the page without touching the index.
    /// </summary>
    public static bool DifficultyModeActive
    {
        get
        {
            return s_bDifficultyModeActive;
        }
        set
        {
            s_bDifficultyModeActive = value;

            if (s_bDifficultyModeActive == true) 
            {
                s_optionToolbarIndex = 1;
            } 
            else 
            {
                s_optionToolbarIndex = 0;
            }
        }
    }

    #region Properties

    public override string[] ActiveModes
    {
        // The module shows only while the current GUI mode is "settings", which is the state
        // Button pushes.
        get { return new string[] { "settings" }; }
    }

    protected string VersionString
    {
        get
        {
            // Built once on first use; for example, product "P", target "T" and revision 42 give
            // "P\n(T r42)".
            if (m_versionString == null)
            {
                m_versionString = string.Format("{0}\n({1} r{2})",
                    VersionInfo.ProductName, VersionInfo.TargetName, VersionInfo.Revision);
            }

            return m_versionString;
        }
    }
    #endregion

    private void Start()
    {
        // Order matters: index 0 must be Settings and index 1 Difficulty, because DrawGUI and
        // DifficultyModeActive treat 1 as the difficulty page.
        m_optionToolbarStrings = new string[] {
			LocalText.Get(SettingsMenu.kSettingsKey), 
			LocalText.Get(SettingsMenu.kDifficultyKey)
		};

        // Order must match the index mapping in DrawDifficultyPresetToolbar: 0 Casual, 1 Advanced,
        // 2 Custom.
        m_difficultyPresetStrings = new string[] {
			LocalText.Get(SettingsMenu.kCasualDifficultyKey), 
			LocalText.Get(SettingsMenu.kAdvancedDifficultyKey), 
			LocalText.Get(SettingsMenu.kCustomDifficultyKey)
		};
    }

    #region Methods

    /// <summary>
    /// Draw callback registered with each menu in Awake; it draws the button on every pass and acts
    /// only on the pass the button is clicked.
    /// </summary>
    public void Button()
    {
        if (GUILayout.Button(LocalText.Get(kOptionsKey)))
        {
            if (LORVOZALibSettings.EnableLORVOZALib)
            {
                LORVOZALib.LogOptionsShown();
            }

            // Resets to the Settings tab so the window opens there, whatever tab was left
            // selected.
            SettingsMenu.DifficultyModeActive = false;

            SystemGUI.PushState("settings");
        }
    }

    protected void DrawVolumeControls()
    {
        // Snapshots are taken before the sliders so the checks below can tell which channel was
        // moved during this pass.
        float bgmVolume = AudioManager.BGMVolume;
        float ambVolume = AudioManager.AmbVolume;
        float voiceVolume = AudioManager.VoiceVolume;

        GUILayout.Label(LocalText.Get(kMusicVolumeKey));
        AudioManager.BGMVolume = GUILayout.HorizontalSlider(AudioManager.BGMVolume, 0.0f, 1.0f);
        GUILayout.Label(LocalText.Get(kVoiceVolumeKey));
        AudioManager.VoiceVolume = GUILayout.HorizontalSlider(AudioManager.VoiceVolume, 0.0f, 1.0f);
        GUILayout.Label(LocalText.Get(kEffectsVolumeKey));
        // One value from the effects slider drives both SFX and ambient volume, and the ambient
        // snapshot detects the change. If the two volumes differed beforehand, the first draw
        // makes them equal and plays the noise.
        AudioManager.SFXVolume = AudioManager.AmbVolume = GUILayout.HorizontalSlider(AudioManager.SFXVolume, 0.0f, 1.0f);

        // Each changed channel plays m_adjustVolumeNoise at its new level; for example, dragging
        // music to 0.3 plays the noise at 0.3.
        if (bgmVolume != AudioManager.BGMVolume)
        {
            AudioManager.PlayNoise(m_adjustVolumeNoise, AudioManager.BGMVolume);
        }

        if (ambVolume != AudioManager.AmbVolume)
        {
            AudioManager.PlayNoise(m_adjustVolumeNoise, AudioManager.AmbVolume);
        }

        if (voiceVolume != AudioManager.VoiceVolume)
        {
            AudioManager.PlayNoise(m_adjustVolumeNoise, AudioManager.VoiceVolume);
        }
    }

    protected void DrawScreenControls()
    {
        GUILayout.BeginHorizontal();
        
        GUILayout.FlexibleSpace();

        bool oldFullscreenSetting = Screen.fullScreen;
        // The toggle returns the requested state, so a value that differs from Screen.fullScreen
        // means the user clicked it this pass.
        if (Screen.fullScreen != GUILayout.Toggle(Screen.fullScreen, LocalText.Get(kFullscreenKey)))
        {
            if (oldFullscreenSetting == true)
            {
                // dude wants windowed mode
                Screen.fullScreen = false;

                SystemGUI.CheckResolution();
            }
            else
            {
                // go for widescreen, or not
                // force them back to non-widescreen when going full-screen
                GameSettings.Widescreen = false;
                Resolution[] resolutions = Screen.resolutions;

                // we are trying to go to full-screen mode
                // we have to check all available resolutions for a widescreen resolution
                // if one exists, we'll go full-screen widescreen
                foreach( Resolution r in resolutions )
                {
                    // Only an exact 1280x800 mode counts. For example, a list with 1280x720 and
                    // 1920x1080 but no 1280x800 leaves Widescreen false and falls through to
                    // 1024x768 full screen.
                    if( r.width == 1280 && r.height == 800 )
                    {
                        Screen.SetResolution( 1280, 800, true );
                        GameSettings.Widescreen = true;
                    }
                }

                // if the widescreen resolution was not found, change to normal 4x3 full-screen
                if (GameSettings.Widescreen == false)
                {
                    Screen.SetResolution(1024, 768, true);
                    GameSettings.Widescreen = false;
                }
            }
        }

        if (GameSettings.Widescreen != GUILayout.Toggle(GameSettings.Widescreen, LocalText.Get(kWidescreenKey)))
        {
            // The stored flag is flipped first; the branch then applies the matching resolution
            // and keeps the current full-screen state.
            GameSettings.Widescreen = !GameSettings.Widescreen;
            if (GameSettings.Widescreen == true)
            {
                Screen.SetResolution(1280, 800, Screen.fullScreen);
                GameSettings.Widescreen = true;
            }
            else
            {
                Screen.SetResolution(1024, 768, Screen.fullScreen);
                GameSettings.Widescreen = false;
            }

            SystemGUI.CheckResolution();
        }
        
        GUILayout.FlexibleSpace();

        GUILayout.EndHorizontal();

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // Re-read on every pass so the toggle reflects changes made elsewhere to
        // DifficultyManager.s_customCursor.
        CustomCusors = DifficultyManager.s_customCursor;

        bool newsetting = GUILayout.Toggle(CustomCusors, LocalText.Get(kCustomCursorKey));
        if (newsetting != CustomCusors)
        {
            if (newsetting == true)
            {
                CustomCusors = true;
                DifficultyManager.s_customCursor = true;
                CursorController.ResetSoftCursor();
            }
            else
            {
                CustomCusors = false;
                DifficultyManager.s_customCursor = false;
                CursorController.ResetSoftCursor();
            }

            // Runs after either branch, so the cursor is forced visible whichever way the setting
            // changed.
            CursorController.Visible = true;
        }
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    protected void DrawHandednessControls()
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        GUILayout.Label(LocalText.Get(kLefthandedKey));
        // The label is drawn separately and the toggle gets an empty string, so the text sits to
        // the left of the box; the result is written straight into
        // HybridInput.MirrorTouchscreenOffset.
        HybridInput.MirrorTouchscreenOffset = GUILayout.Toggle(HybridInput.MirrorTouchscreenOffset, string.Empty);

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    protected void DrawOkButton()
    {
        GUILayout.BeginHorizontal();
        GUILayout.Space(100.0f);
        if (GUILayout.Button(LocalText.Get(kOkKey)))
        {
            // Settings and profile are saved before the state is popped. StartGame is cleared
            // after it runs, so a later OK does not run it again.
            GameSettings.SaveSettings();
            ProfileManager.CurrentProfile.Save();
            SystemGUI.PopState();
            if (StartGame != null)
            {
                StartGame();
                StartGame = null;
            }
        }
        GUILayout.Space(100.0f);
        GUILayout.EndHorizontal();
    }

    protected void DrawCopyrightNotice()
    {
        GUILayout.Label(LocalText.Get(kCopyrightKey), "BusinessLabel");
        if (LORVOZALibSettings.EnableLORVOZALib)
        {
            // This second line appears only when LORVOZALib is enabled.
            GUILayout.Label(LocalText.Get(kPellaRaCopyrightKey), "BusinessLabel");
        }
    }

    protected void DrawVersionInfo()
    {
        // The label is placed relative to the previous layout control, so this must follow the
        // control it annotates. For example, a last rect with x 100 and width 400, and
        // m_versionRect with x 10 and width 120, give area.x = 370.
        Rect r = GUILayoutUtility.GetLastRect();

        Rect area = new Rect(r.x + r.width - m_versionRect.x - m_versionRect.width, r.y + m_versionRect.y, m_versionRect.width, m_versionRect.height );

        GUIStyle style = new GUIStyle("BusinessLabel");
        style.alignment = TextAnchor.UpperRight;
        Color c = style.normal.textColor;
        // Half alpha is applied through GUI.contentColor, and white is restored after the label so
        // later controls are not faded.
        c.a = 0.5f;

        GUI.contentColor = c;
        GUI.Label(area, VersionString, style);
        GUI.contentColor = Color.white;
    }

    protected void DrawDifficultyPresetToolbar()
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();

        // Any difficulty other than Casual or Advanced maps to the Custom entry.
        switch (DifficultyManager.GetDifficulty())
        {
            case DifficultyType.Casual:
                m_difficultyPresetIndex = 0;
                break;
            case DifficultyType.Advanced:
                m_difficultyPresetIndex = 1;
                break;
            default:
                m_difficultyPresetIndex = 2;
                break;
        }

        int oldIndex = m_difficultyPresetIndex;
        m_difficultyPresetIndex = GUILayout.Toolbar(m_difficultyPresetIndex, m_difficultyPresetStrings, "ToggleButton");

        // A preset is applied only when a click changes the selection; index 0 calls SetDefault,
        // which is the Casual entry.
        if (oldIndex != m_difficultyPresetIndex)
        {
            if (m_difficultyPresetIndex == 0)
                DifficultyManager.SetDefault();
            else if (m_difficultyPresetIndex == 1)
                DifficultyManager.SetAdvanced();
            else
                DifficultyManager.SetCustom();
        }

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    protected void DrawDifficultyToggles()
    {
        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        DifficultyManager.s_tutorialsEnabled = GUILayout.Toggle(DifficultyManager.s_tutorialsEnabled, LocalText.Get(kTutorialsEnabledKey));
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();
    }

    protected void DrawDifficultySliders()
    {
        GUILayout.Label(LocalText.Get(kHintTimeKey));

        float oldTime = DifficultyManager.s_hintRecharge;
        // Slider bounds come from each range's x (minimum) and y (maximum); the value is written
        // back only when the slider has moved. The same pattern repeats for skip time and glint
        // time.
        float time = GUILayout.HorizontalSlider(DifficultyManager.s_hintRecharge, DifficultyManager.s_hintRange.x, DifficultyManager.s_hintRange.y);
        if (oldTime != time)
            DifficultyManager.s_hintRecharge = time;

        GUILayout.Label(LocalText.Get(kSkipTimeKey));

        oldTime = DifficultyManager.s_minigameTime;
        time = GUILayout.HorizontalSlider(DifficultyManager.s_minigameTime, DifficultyManager.s_minigameRange.x, DifficultyManager.s_minigameRange.y);
        if (oldTime != time)
            DifficultyManager.s_minigameTime = time;

        GUILayout.Label(LocalText.Get(kGlintTimeKey));

        oldTime = DifficultyManager.s_glintDelay;
        time = GUILayout.HorizontalSlider(DifficultyManager.s_glintDelay, DifficultyManager.s_glintRange.x, DifficultyManager.s_glintRange.y);
        if (oldTime != time)
            DifficultyManager.s_glintDelay = time;
    }
    #endregion

    #region Mono

    public override void DrawGUI()
    {
        SystemGUI.StartFlexibleCenteredBox(m_width);

        GUILayout.Label(LocalText.Get(kOptionsKey), "MenuHeader");
        GUILayout.Space(10.0f);

        GUILayout.BeginHorizontal();
        GUILayout.FlexibleSpace();
        // The toolbar result goes through DifficultyModeActive, whose setter rewrites the index to
        // exactly 0 or 1.
        s_optionToolbarIndex = GUILayout.Toolbar(s_optionToolbarIndex, m_optionToolbarStrings, "ToggleButton");
        SettingsMenu.DifficultyModeActive = (s_optionToolbarIndex == 1) ? true : false;
        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.Space(10.0f);

        // The Settings page shows volume and handedness; the Difficulty page shows the presets,
        // the tutorial toggle and the timing sliders.
        if (DifficultyModeActive == false)
        {
            DrawVolumeControls();
            GUILayout.Space(10.0f);
            DrawHandednessControls();
            GUILayout.Space(10.0f);
        }
        else
        {
            DrawDifficultyPresetToolbar();
            GUILayout.Space(10.0f);
            DrawDifficultyToggles();
            GUILayout.Space(10.0f);
            DrawDifficultySliders();
        }

        GUILayout.EndVertical();

        // The OK row is drawn on both pages, so saving and closing work from either tab.
        DrawOkButton();
        
        GUILayout.FlexibleSpace();

        GUILayout.EndArea();
    }

    public override void HandleEscape()
    {
        // Escape only pops the state; unlike OK, it does not call SaveSettings, save the profile
        // or run StartGame.
        SystemGUI.PopState();
    }

    protected void Awake()
    {
        // Adds the same Options button to every signed-up menu, each at its own draw order; each
        // menu sorts it among its other buttons.
        foreach (SystemGUIMenuSignup sig in m_menus)
        {
            sig.menu.AddButton(Button, sig.drawOrder);
        }
    }
    #endregion
}
