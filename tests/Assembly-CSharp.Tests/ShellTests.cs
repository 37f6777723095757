using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace GameTests
{
  /// <summary>
  /// The shell jobs (S1-S12, S22) from the Player's start (GameSetup): the boot scene copies the translation
  /// files, the title shows the menus, and the game's own classes do the rest. Input goes in as the Player
  /// gives it: GUI controls pressed by their text, keys, taps, typing into the on-screen keyboard.
  /// </summary>
  public class ShellTests : EngineTest
  {
    const float kSettle = 1.0f;

    public ShellTests()
    {
      CultureInfo.CurrentUICulture = CultureInfo.InvariantCulture;
      GameSetup.Register();
    }

    // Helpers -------------------------------------------------------------------------

    /// <summary>Starts the game and runs until the title's menu is up.</summary>
    static void Boot()
    {
      GameSetup.Start();
      Host.RunSeconds(GameSetup.MenuDelay + kSettle);
    }

    /// <summary>The game quits (OnApplicationQuit) and starts again on the same persistent data, as a new process.</summary>
    void Restart(System.Action beforeStart = null)
    {
      if (!Host.HasQuit)
      {
        Application.Quit();
        Host.Frame();
      }
      Host.Reset(m_dataPath);
      ProcessStatics.Restore();
      GameSetup.Register();
      if (beforeStart != null) beforeStart();
      Boot();
    }

    static void Press(string text)
    {
      HostGui.Press(text);
      Host.RunSeconds(kSettle);
      Assert.False(HostGui.Pending, "nothing enabled answered to \"" + text + "\"; drawn:\n" + HostGui.Dump());
    }

    static void Key(KeyCode key)
    {
      HostInput.PressKey(key);
      Host.RunSeconds(kSettle);
    }

    /// <summary>Types into the on-screen keyboard the profile window opened, then submits with Return.</summary>
    static void EnterName(string name)
    {
      HostInput.SetKeyboardText(name);
      Host.RunSeconds(kSettle);
      Key(KeyCode.Return);
    }

    static string Mode { get { return SystemGUI.GetCurrentMode(); } }

    /// <summary>The menu stack from the bottom, e.g. "main>profiles".</summary>
    static string Stack
    {
      get
      {
        string[] states = SystemGUI.ReturnStateStack().ToArray();
        Array.Reverse(states);
        return string.Join(">", states);
      }
    }

    static bool Drawn(string kind, string text)
    {
      return HostGui.Drawn.Any(c => c.Kind == kind && c.Text == text);
    }

    static void AssertDrawn(string kind, string text)
    {
      Assert.True(Drawn(kind, text), "no " + kind + " \"" + text + "\" drawn:\n" + HostGui.Dump());
    }

    static string ProfilesFolder { get { return Path.Combine(Paths.GameAppDataPath, "Profiles"); } }

    static string ProfileFile(string profileName, string file)
    {
      return Path.Combine(ProfilesFolder, "Profile_" + profileName, file + ".txt");
    }

    /// <summary>The build allows one profile only: it has no name and the title makes it itself.</summary>
    static void OneNamelessProfile() { GameSetup.RegisterBuildSetting(GameSetup.MakeProfileSettings(false)); }

    /// <summary>From the first title with no profile: names the first profile.</summary>
    static void BootWithProfile(string name)
    {
      Boot();
      Assert.Equal("main>profiles/createNew", Stack);
      EnterName(name);
      Assert.Equal("main", Stack);
    }

    /// <summary>From the main menu of a new profile: Play, the difficulty (Ok), and the first level.</summary>
    static void PlayFromNewProfile()
    {
      Press("Play");
      Assert.Equal("settings", Mode);
      Assert.True(SettingsMenu.DifficultyModeActive);
      Press("Ok");
      Host.RunSeconds(kSettle);
      Assert.Equal(GameSetup.StartScene, Application.loadedLevelName);
    }

    static string[] Lines(string path)
    {
      return File.ReadAllLines(path);
    }

    // S1 --------------------------------------------------------------------------------

    [Fact]
    public void S1_BootToMainMenu()
    {
      Boot();

      // The boot scene copied the translations and loaded the title; the title-init objects survived the load.
      Assert.Equal(GameSetup.TitleScene, Application.loadedLevelName);
      Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Localization", "English.txt")));
      Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(SystemGUI)));
      Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(AudioManager)));
      Assert.Equal(1f, Time.timeScale);

      // No profile yet: the main menu lies under the new-profile window.
      Assert.Equal("main>profiles/createNew", Stack);
      AssertDrawn("Label", "What is your Name?");
      EnterName("Ann");

      Assert.Equal("main", Stack);
      Assert.False(GameGUIManager.Visible);
      foreach (string button in new[] { "Play", "Options", "Extras", "Credits", "Support", "Privacy Policy", "Terms of Use", "Free Games", "Tell a Friend", "Exit" })
      {
        AssertDrawn("Button", button);
      }
      AssertDrawn("Label", " © 2014 Veltalia Games, Inc. All Rights Reserved.");
      AssertDrawn("Label", "Ann");

      // The next start goes straight to the main menu of the last profile.
      Restart();
      Assert.Equal("main", Stack);
      Assert.Equal("Ann", ProfileManager.CurrentProfile.Name);
      AssertDrawn("Button", "Play");
      Assert.Empty(Host.Exceptions);
    }

    // S2 --------------------------------------------------------------------------------

    [Fact]
    public void S2_CreateProfile()
    {
      Boot();
      Assert.Equal("profiles/createNew", Mode);

      // An empty name is refused and the window stays.
      EnterName(string.Empty);
      Assert.Equal("profiles/createNew", Mode);
      AssertDrawn("Label", "Please choose a different name.");
      Assert.Empty(ProfileManager.Profiles);

      // Only letters and digits are kept as the player types.
      HostInput.SetKeyboardText("Ann Lee!");
      Host.RunSeconds(kSettle);
      AssertDrawn("Label", "AnnLee");
      Key(KeyCode.Return);

      Assert.Equal("main", Stack);
      Assert.Equal("AnnLee", ProfileManager.CurrentProfile.Name);
      Assert.Equal(new[] { "AnnLee" }, ProfileManager.Profiles.Select(p => p.Name).ToArray());
      Assert.True(File.Exists(ProfileFile("AnnLee", "profile")));
      AssertDrawn("Label", "Welcome,");
      AssertDrawn("Label", "AnnLee");
    }

    // S3 --------------------------------------------------------------------------------

    [Fact]
    public void S3_SwitchAndDeleteProfile()
    {
      BootWithProfile("Ann");

      // A second profile through "Not you?" and "New Profile".
      Press("Not you?");
      Assert.Equal("main>profiles", Stack);
      AssertDrawn("Label", "Choose a Profile");
      Press("New Profile");
      Assert.Equal("profiles/createNew", Mode);
      EnterName("Bob");
      Assert.Equal("main", Stack);
      Assert.Equal("Bob", ProfileManager.CurrentProfile.Name);

      // Switch back to Ann.
      Press("Not you?");
      AssertDrawn("Button", "Ann");
      AssertDrawn("Button", "Bob");
      Press("Ann");
      Assert.Equal("main", Stack);
      Assert.Equal("Ann", ProfileManager.CurrentProfile.Name);
      AssertDrawn("Label", "Ann");

      // Delete Ann (the first row's delete button), answering No first.
      Press("Not you?");
      Press("DeleteButton");
      Assert.Equal("profiles/confirmDelete", Mode);
      AssertDrawn("Label", "Are you sure you want to delete this profile?");
      AssertDrawn("Label", "Ann");
      Press("No, don't delete");
      Assert.Equal("main>profiles", Stack);
      Assert.True(Directory.Exists(Path.Combine(ProfilesFolder, "Profile_Ann")));

      Press("DeleteButton");
      Press("Yes, delete");
      Assert.False(Directory.Exists(Path.Combine(ProfilesFolder, "Profile_Ann")));
      Assert.Equal(new[] { "Bob" }, ProfileManager.Profiles.Select(p => p.Name).ToArray());

      // The current profile is gone, so the chooser stays until one is picked.
      Assert.Null(ProfileManager.CurrentProfile);
      Assert.Equal("main>profiles", Stack);
      Assert.False(Drawn("Button", "Cancel"));
      Press("Bob");
      Assert.Equal("main", Stack);
      Assert.Equal("Bob", ProfileManager.CurrentProfile.Name);
    }

    // S4 --------------------------------------------------------------------------------

    [Fact]
    public void S4_PlayContinue()
    {
      // One nameless profile: the menu offers Play, then Continue and New Game once there is progress.
      OneNamelessProfile();
      Boot();
      Assert.Equal("main", Stack);
      Assert.NotNull(ProfileManager.CurrentProfile);
      AssertDrawn("Button", "Play");
      Assert.False(Drawn("Button", "New Game"));

      // A new profile chooses the difficulty first, then the first level loads; the menu objects survive.
      PlayFromNewProfile();
      Assert.Null(Mode);
      Assert.NotNull(UnityEngine.Object.FindObjectOfType(typeof(SystemGUI)));
      Assert.Equal(GameSetup.StartScene, GameSetup.LocationVar.Value);
      Assert.Contains("location\t" + GameSetup.StartScene, Lines(ProfileFile(string.Empty, "vars")));

      // The next start continues at the saved location.
      Restart(OneNamelessProfile);
      Assert.Equal(GameSetup.TitleScene, Application.loadedLevelName);
      AssertDrawn("Button", "Continue");
      AssertDrawn("Button", "New Game");
      Press("Continue");
      Host.RunSeconds(kSettle);
      Assert.Equal(GameSetup.StartScene, Application.loadedLevelName);
      Assert.Null(Mode);
    }

    // S5 --------------------------------------------------------------------------------

    [Fact]
    public void S5_NewGameOverSave()
    {
      OneNamelessProfile();
      Boot();
      PlayFromNewProfile();
      string vars = ProfileFile(string.Empty, "vars");
      Assert.Contains("location\t" + GameSetup.StartScene, Lines(vars));

      Restart(OneNamelessProfile);
      Press("New Game");
      Assert.Equal("main>confirmNewGame", Stack);
      AssertDrawn("Label", "Are you sure you want to start a new game?\nThe current story progress will be lost.");

      // No (and Escape) keeps the progress.
      Press("No");
      Assert.Equal("main", Stack);
      Press("New Game");
      Key(KeyCode.Escape);
      Assert.Equal("main", Stack);
      Assert.False(Host.HasQuit);
      Assert.Contains("location\t" + GameSetup.StartScene, Lines(vars));

      // Yes starts a fresh profile: no location, the difficulty first, then the first level.
      Press("New Game");
      Press("Yes");
      Assert.Equal(string.Empty, GameSetup.LocationVar.Value);
      Assert.Equal("settings", Mode);
      Assert.True(SettingsMenu.DifficultyModeActive);
      Assert.DoesNotContain("location\t" + GameSetup.StartScene, File.Exists(vars) ? Lines(vars) : new string[0]);
      Press("Ok");
      Host.RunSeconds(kSettle);
      Assert.Equal(GameSetup.StartScene, Application.loadedLevelName);
      Assert.Single(ProfileManager.Profiles);
    }

    // S6 --------------------------------------------------------------------------------

    [Fact]
    public void S6_Settings()
    {
      BootWithProfile("Ann");

      // Difficulty: the Advanced preset.
      Press("Options");
      Assert.Equal("main>settings", Stack);
      Assert.False(SettingsMenu.DifficultyModeActive);
      Press("Difficulty");
      Assert.True(SettingsMenu.DifficultyModeActive);
      AssertDrawn("Toolbar", "Casual|Advanced|Custom");
      Press("Advanced");
      Assert.Equal(DifficultyType.Advanced, DifficultyManager.GetDifficulty());

      // Volumes and left-handed mode.
      Press("Settings");
      HostGui.SetSlider(0, 0.3f);
      HostGui.SetSlider(1, 0.6f);
      HostGui.SetSlider(2, 0.5f);
      Host.RunSeconds(kSettle);
      Press("Left-handed Mode");
      Assert.True(HybridInput.MirrorTouchscreenOffset);
      Press("Ok");
      Assert.Equal("main", Stack);

      // Saved to prefs.ini and to the profile.
      Assert.Equal(new[] { "sfxVolume=0.5", "bgmVolume=0.3", "voiceVolume=0.6", "brightness=128", "lefthanded=True" },
        Lines(GameSettings.SettingsFilePath));
      string[] difficulty = Lines(ProfileFile("Ann", "difficulty"));
      Assert.Contains("HintRecharge=120", difficulty);
      Assert.Contains("TutorialsEnabled=False", difficulty);

      // Read back on the next start.
      Restart();
      Assert.Equal(0.3f, AudioManager.BGMVolume);
      Assert.Equal(0.6f, AudioManager.VoiceVolume);
      Assert.Equal(0.5f, AudioManager.SFXVolume);
      Assert.Equal(0.5f, AudioManager.AmbVolume);
      Assert.True(HybridInput.MirrorTouchscreenOffset);
      Assert.Equal(DifficultyType.Advanced, DifficultyManager.GetDifficulty());
      Press("Options");
      Assert.Contains("0.3", HostGui.Drawn.Where(c => c.Kind == "Slider").Select(c => c.Text));
    }

    // S7 --------------------------------------------------------------------------------

    [Fact]
    public void S7_Quit()
    {
      BootWithProfile("Ann");

      // Escape on the main menu quits, and the settings are saved on the way out.
      Key(KeyCode.Escape);
      Assert.True(Host.HasQuit);
      Assert.True(File.Exists(GameSettings.SettingsFilePath));

      // The Exit button asks first.
      Restart();
      Press("Exit");
      Assert.Equal("main>main/confirmQuit", Stack);
      AssertDrawn("Label", "Are you sure you want to quit?");
      Press("No, don't quit");
      Assert.Equal("main", Stack);
      Assert.False(Host.HasQuit);
      Press("Exit");
      HostGui.Press("Yes, quit");
      Host.RunSeconds(kSettle);
      Assert.True(Host.HasQuit);
    }

    // S8 --------------------------------------------------------------------------------

    [Fact]
    public void S8_InGameMenu()
    {
      BootWithProfile("Ann");
      PlayFromNewProfile();
      Assert.True(GameGUIManager.Visible && GameGUIManager.Interactive);
      Assert.Null(Mode);

      // Escape in a level opens the in-game menu; Resume closes it.
      Key(KeyCode.Escape);
      Assert.Equal("ingame", Stack);
      AssertDrawn("Button", "Resume Game");
      AssertDrawn("Button", "Options");
      AssertDrawn("Button", "Exit to Title");
      Press("Resume Game");
      Assert.Null(Mode);
      Assert.Equal(GameSetup.StartScene, Application.loadedLevelName);

      // Exit to title: the title loads and its main menu comes up.
      Key(KeyCode.Escape);
      Assert.Equal("ingame", Mode);
      Press("Exit to Title");
      Host.RunSeconds(GameSetup.MenuDelay + kSettle);
      Assert.Equal(GameSetup.TitleScene, Application.loadedLevelName);
      Assert.Equal("main", Stack);
      Assert.Equal(1f, Time.timeScale);
      AssertDrawn("Button", "Play");
    }

    // S9 --------------------------------------------------------------------------------

    [Fact]
    public void S9_PauseOnFocusLoss()
    {
      BootWithProfile("Ann");

      // Not on the title.
      Host.Focus(false);
      Host.RunSeconds(kSettle);
      Assert.Equal("main", Stack);
      Host.Focus(true);

      PlayFromNewProfile();
      Host.Focus(false);
      Host.RunSeconds(kSettle);
      Assert.Equal("pause", Mode);
      Assert.True(FocusWatch.IsPaused());
      Assert.Equal(0f, Time.timeScale);
      Assert.True(AudioListener.pause);
      AssertDrawn("Label", "Paused");

      // A tap resumes.
      Host.Focus(true);
      Program.Tap(new Vector2(512f, 384f));
      Host.RunSeconds(kSettle);
      Assert.False(FocusWatch.IsPaused());
      Assert.Null(Mode);
      Assert.Equal(1f, Time.timeScale);
      Assert.False(AudioListener.pause);
      Assert.Equal(0, SkippableLockout.Count);
    }

    // S10 -------------------------------------------------------------------------------

    [Fact]
    public void S10_CorruptProfileAndUnavailableContent()
    {
      BootWithProfile("Ann");
      Restart(() => File.WriteAllText(ProfileFile("Ann", "vars"), "location\tIntro\n"));

      // The profile's file fails its check: Play removes the profile and the notice tells so.
      Assert.True(ProfileManager.CurrentProfile.Corrupted);
      Press("Play");
      Assert.Equal("corruptedProfile", Stack);
      AssertDrawn("Label", "One or more profiles are corrupted. The corrupted profiles have been lost.");
      Assert.False(Directory.Exists(Path.Combine(ProfilesFolder, "Profile_Ann")));
      Press("Ok");
      Assert.False(SystemGUI.NotifyProfilesCorrupted);
      Assert.Equal("main>profiles/createNew", Stack);
      EnterName("Bob");
      Assert.Equal("main", Stack);

      // The unavailable-content notice (pushed by no present code: pushed here as its pusher would).
      SystemGUI.PushState("unavailableContent");
      Host.RunSeconds(kSettle);
      AssertDrawn("Label", "This profile has progressed beyond the content available in this version of the game.");
      Press("Ok");
      Assert.Equal("main", Stack);
    }

    // S11 -------------------------------------------------------------------------------

    [Fact]
    public void S11_LocalizedText()
    {
      // A build whose language is French: the menus say what French.txt says for each English key.
      GameSetup.RegisterBuildSetting(GameSetup.MakeLocalizationSettings(LocalizationMode.Development, false, "French", "English", "French"));
      Texture2D english = new Texture2D(4, 4) { name = "Logo" };
      Texture2D french = new Texture2D(4, 4) { name = "LogoFrench" };
      Host.RegisterAsset("Localization/Logo", english);
      Host.RegisterAsset("Localization/LogoFrench", french);
      Boot();

      Assert.Equal("French", LocalText.CurrentLanguage);
      Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Localization", "French.txt")));
      AssertDrawn("Label", "Quel est votre nom ?");
      EnterName("Ann");
      AssertDrawn("Button", "Jouer");
      AssertDrawn("Button", "Options");
      AssertDrawn("Button", "Crédits");
      AssertDrawn("Label", "Bienvenue,");
      AssertDrawn("Button", "Ce n'est pas vous ?");
      Press("Options");
      AssertDrawn("Label", "Volume de la musique");
      Assert.Equal("Jouer", LocalText.Get(PlayButton.kPlayButtonKey));
      Assert.Equal("A key no file has", LocalText.Get("A key no file has"));

      // Localized images: the picture for the language first, else the plain one.
      GameObject image = null;
      Host.Build(() =>
      {
        image = new GameObject("Image", typeof(MeshRenderer));
        image.AddComponent<LocalizedImage>();
        Host.SetField(image.GetComponent<LocalizedImage>(), "m_imageName", "Logo");
      });
      Assert.Same(french, image.renderer.material.mainTexture);
    }

    // S12 -------------------------------------------------------------------------------

    [Fact]
    public void S12_MusicAmbienceSfxFollowVolumes()
    {
      BootWithProfile("Ann");
      AudioManager manager = (AudioManager)UnityEngine.Object.FindObjectOfType(typeof(AudioManager));

      // The title's music plays at the music volume.
      Assert.Same(GameSetup.TitleMusic, AudioManager.BGMClip);
      Assert.True(manager.m_BGMAudioSource.isPlaying);
      Assert.Equal(0.7f, manager.m_BGMAudioSource.volume);

      // The sliders move the playing music and the effects volume at once; each change is heard.
      Press("Options");
      HostGui.SetSlider(0, 0.2f);
      Host.Frame();
      Assert.Equal(0.2f, manager.m_BGMAudioSource.volume);
      GameObject noise = GameObject.Find("AudioManager One-Shot: " + GameSetup.AdjustVolumeNoise.name);
      Assert.NotNull(noise);
      Assert.Equal(0.2f, noise.GetComponent<AudioSource>().volume);
      HostGui.SetSlider(2, 0.4f);
      Host.Frame();
      Assert.Equal(0.4f, AudioManager.SFXVolume);
      Assert.Equal(0.4f, manager.m_AmbAudioSource.volume);
      Host.RunSeconds(kSettle);
      Press("Ok");

      // In the level: its music and ambience at the chosen volumes; a sound effect at the effects volume.
      PlayFromNewProfile();
      Host.RunSeconds(kSettle);
      Assert.Same(GameSetup.IntroMusic, AudioManager.BGMClip);
      Assert.Same(GameSetup.IntroAmbience, AudioManager.AmbClip);
      Assert.True(manager.m_AmbAudioSource.isPlaying);
      Assert.Equal(0.2f, manager.m_BGMAudioSource.volume);
      Assert.Equal(0.4f, manager.m_AmbAudioSource.volume);
      AudioSource sfx = AudioManager.PlaySFX(GameSetup.TransitionSound);
      Assert.Equal(0.4f, sfx.volume);
      Assert.True(sfx.isPlaying);
    }

    // S22 -------------------------------------------------------------------------------

    [Fact]
    public void S22_PopupAcknowledgeConfirm()
    {
      BootWithProfile("Ann");

      // Acknowledge: a notice on top of the menu until OK.
      AcknowledgeMessageWindow.Show("The bridge is out.");
      Host.RunSeconds(kSettle);
      Assert.Equal("main>acknowledgeMessage", Stack);
      AssertDrawn("Label", "The bridge is out.");
      Press("OK");
      Assert.Equal("main", Stack);

      // Confirm: Yes runs the answer, No does not.
      int confirmed = 0;
      ConfirmMessageWindow.Show("Copy the file?", () => confirmed++);
      Host.RunSeconds(kSettle);
      AssertDrawn("Label", "Copy the file?");
      Press("No");
      Assert.Equal(0, confirmed);
      Assert.Equal("main", Stack);
      ConfirmMessageWindow.Show("Copy the file?", () => confirmed++);
      Host.RunSeconds(kSettle);
      Press("Yes");
      Assert.Equal(1, confirmed);
      Assert.Equal("main", Stack);
      ConfirmMessageWindow.Show("Copy the file?", () => AcknowledgeMessageWindow.Show("Copied."));   // an answer that opens a notice keeps it up
      Host.RunSeconds(kSettle);
      Press("Yes");
      Assert.Equal("main>acknowledgeMessage", Stack);
      Press("OK");

      // Popup in a level: shown over the game, dismissed by a tap once it is up.
      PlayFromNewProfile();
      PopupMessage message = ScriptableObject.CreateInstance<PopupMessage>();
      message.key = "You found a key.";
      int cleared = 0;
      PopupMessageDisplay.ShowMessage(message, null, () => cleared++);
      Host.Frame();
      Assert.True(PopupMessageDisplay.IsOpen);
      AssertDrawn("Label", "You found a key.");

      // A tap before the continue prompt is up is ignored; Escape does not open the in-game menu over it.
      Program.Tap(new Vector2(512f, 384f));
      Key(KeyCode.Escape);
      Assert.True(PopupMessageDisplay.IsOpen);
      Assert.Null(Mode);
      Assert.Equal(0, cleared);

      Program.Tap(new Vector2(512f, 384f));
      Host.RunSeconds(kSettle);
      Assert.False(PopupMessageDisplay.IsOpen);
      Assert.Equal(1, cleared);
      Assert.False(Drawn("Label", "You found a key."));
    }
  }
}
