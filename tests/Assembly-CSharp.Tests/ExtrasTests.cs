using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace GameTests
{
  /// <summary>
  /// The extras, credits, strategy guide and publisher jobs (S13-S21, S23): the game started through GameSetup,
  /// with the extras modules signed up to SystemGUI's extras menu and the scenes these jobs reach.
  /// </summary>
  public class ExtrasTests : EngineTest, IDisposable
  {
    /// <summary>The extras copy into the documents folder .NET gives, here a temporary one (XDG_DOCUMENTS_DIR) for each test.</summary>
    readonly string m_documents, m_userDocuments = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
    public ExtrasTests() { Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", m_documents = Path.Combine(m_dataPath, "Documents")); }
    public void Dispose() { Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", m_userDocuments); }

    // S13 ---------------------------------------------------------------------------

    [Fact]
    public void S13_ExtrasMenu()
    {
      World.Boot();
      World.Press("Extras");
      Assert.Equal(GameSetup.ExtrasScene, Application.loadedLevelName);
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      foreach (string label in new[] { "Wallpapers", "Soundtrack", "Movies", "Bonus Chapter", "Strategy Guide", "Main Menu" })
        Assert.Contains(label, HostGui.Texts);

      World.Press("Wallpapers");
      Assert.NotNull(GameObject.Find("Wallpaper Viewer(Clone)"));
      World.Press("Soundtrack");
      Assert.Null(GameObject.Find("Wallpaper Viewer(Clone)"));
      Assert.NotNull(GameObject.Find("Music Player(Clone)"));

      World.Press("Main Menu");
      Assert.Equal(GameSetup.TitleScene, Application.loadedLevelName);
      Assert.Equal("main", SystemGUI.GetCurrentMode());
      Assert.Empty(Host.Exceptions);
    }

    /// <summary>A build whose options leave the collector's edition off never signs the Extras button up.</summary>
    [Fact]
    public void S13_ExtrasButtonNeedsItsOption()
    {
      World.Boot(() => GameSetup.RegisterBuildSetting(ScriptableObject.CreateInstance<BuildLayerOptions>()));
      Assert.False(GameSetup.CollectorsEditionOption.Value);
      Assert.Contains("Credits", HostGui.Texts);
      Assert.DoesNotContain("Extras", HostGui.Texts);
    }

    // S14 ---------------------------------------------------------------------------

    [Fact]
    public void S14_Wallpapers()
    {
      World.ToExtrasModule("Wallpapers");
      GameSetup.CEDemoOption.Value = false;
      ExtrasWallpaperViewer viewer = UnityEngine.Object.FindObjectOfType(typeof(ExtrasWallpaperViewer)) as ExtrasWallpaperViewer;
      Assert.Contains("1 / 2", HostGui.Texts);
      Assert.Equal(16, viewer.renderer.material.mainTexture.width);

      World.Click(viewer.transform.Find("Next").position);
      Assert.Contains("2 / 2", HostGui.Texts);
      World.Click(viewer.transform.Find("Back").position);
      World.Click(viewer.transform.Find("Back").position);
      Assert.Contains("2 / 2", HostGui.Texts);

      int count = Wallpaper.Count;
      World.Press("Set");
      Assert.Equal("confirmMessage", SystemGUI.GetCurrentMode());
      Assert.Contains(ExtrasWallpaperViewer.kSetConfirmationMessageKey, HostGui.Texts);
      World.Press("Yes");
      Assert.Equal(count + 1, Wallpaper.Count);
      Assert.Equal(Path.Combine(Application.streamingAssetsPath, "Wallpapers", "Wallpaper 2.png"), Wallpaper.Current);
      Assert.Equal("extras", SystemGUI.GetCurrentMode());

      World.Click(viewer.transform.Find("Back").position);
      World.Press("Save");
      Assert.Contains(ExtrasWallpaperViewer.kSaveConfirmationMessageKey, HostGui.Texts);
      World.Press("Yes");
      Assert.Equal(count + 1, Wallpaper.Count);
      Assert.Equal(new[] { "Wallpaper 1.png", "Wallpaper 2.png" }, Directory.GetFiles(Path.Combine(m_documents, "Wallpapers")).Select(Path.GetFileName).OrderBy(n => n));
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      Assert.Empty(Host.Exceptions);
    }

    /// <summary>The start is the demo build: it answers every copy from the extras (wallpaper set and save, music save) with its notice.</summary>
    [Fact]
    public void S14_S15_DemoRefusesWallpaperAndMusicCopies()
    {
      World.ToExtrasModule("Wallpapers");
      Assert.True(GameSetup.CEDemoOption.Value);
      int count = Wallpaper.Count;
      foreach (string button in new[] { "Set", "Save" })
      {
        World.Press(button);
        Assert.Equal("acknowledgeMessage", SystemGUI.GetCurrentMode());
        Assert.Contains(ExtrasWallpaperViewer.kContentUnavailableKey, HostGui.Texts);
        World.Press("OK");
      }
      Assert.Equal(count, Wallpaper.Count);

      World.Press("Soundtrack");
      World.Press("Save");
      Assert.Contains(ExtrasMusicPlayer.kContentUnavailableKey, HostGui.Texts);
      World.Press("OK");
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      Assert.DoesNotContain(Host.Log, l => l.Contains("Copying file"));
    }

    // S15 ---------------------------------------------------------------------------

    [Fact]
    public void S15_SoundtrackPlayer()
    {
      World.ToExtrasModule("Soundtrack");
      GameSetup.CEDemoOption.Value = false;
      AudioManager audio = UnityEngine.Object.FindObjectOfType(typeof(AudioManager)) as AudioManager;
      Assert.Contains("Main Theme", HostGui.Texts);

      World.Press("Play");
      Assert.Same(GameSetup.SoundtrackTrack, audio.m_BGMAudioSource.clip);
      Assert.True(audio.m_BGMAudioSource.isPlaying);
      Assert.Contains("Stop", HostGui.Texts);

      World.Press("Stop");
      Assert.NotSame(GameSetup.SoundtrackTrack, audio.m_BGMAudioSource.clip);
      Assert.Contains("Play", HostGui.Texts);

      World.Press("Save");
      Assert.Contains(ExtrasMusicPlayer.kSaveConfirmationMessageKey, HostGui.Texts);
      World.Press("Yes");
      Assert.Contains(Host.Log, l => l.Contains("Copying file to Documents folder: ") && l.EndsWith("Music/Main Theme.mp3"));
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      Assert.Empty(Host.Exceptions);
    }

    // S16 ---------------------------------------------------------------------------

    [Fact]
    public void S16_MovieGallery()
    {
      World.ToExtrasModule("Movies");
      Assert.Equal("acknowledgeMessage", SystemGUI.GetCurrentMode());
      Assert.Contains(ExtrasMoviePlayer.kContentUnavailableKey, HostGui.Texts);
      Assert.Null(GameObject.Find("Movie Player(Clone)"));
      World.Press("OK");

      GameSetup.CECompleteVar.Value = true;
      World.Press("Movies");
      Assert.NotNull(GameObject.Find("Movie Player(Clone)"));
      Assert.Contains("1 / 1", HostGui.Texts);
      HostGui.Press("Play Movie");
      Host.RunSeconds(0.5f);
      Assert.Empty(SystemGUI.ReturnStateStack());
      Assert.DoesNotContain("Play Movie", HostGui.Texts);
      Host.RunSeconds(1.5f);
      Assert.Equal(new[] { "extras" }, SystemGUI.ReturnStateStack());
      Assert.Contains("Play Movie", HostGui.Texts);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void S16_BonusChapter()
    {
      World.ToExtras();
      World.Press("Bonus Chapter");
      Assert.Equal("acknowledgeMessage", SystemGUI.GetCurrentMode());
      Assert.Contains(BonusChapterButton.kContentUnavailableKey, HostGui.Texts);
      World.Press("OK");
      Assert.False(GameSetup.CEChapterBegunVar.Value);

      GameSetup.SECompleteVar.Value = true;
      World.Press("Bonus Chapter");
      Assert.True(GameSetup.CEChapterBegunVar.Value);
      Assert.Equal(GameSetup.FirstCEScene, Application.loadedLevelName);
      Assert.Empty(SystemGUI.ReturnStateStack());
    }

    // S17 ---------------------------------------------------------------------------

    [Fact]
    public void S17_Credits()
    {
      World.Boot();
      HostGui.Press("Credits");
      World.RunUntil(() => Application.loadedLevelName == GameSetup.CreditsScene, 3f);
      Credits credits = World.Roll();
      string heading = credits.m_headingStyle, name = credits.m_nameStyle;
      Host.RunSeconds(0.25f);
      Assert.Contains(HostGui.Drawn, c => c.Kind == "Label" && c.Text == "Veltalia Games" && c.Style == name);
      Assert.DoesNotContain("President", HostGui.Texts);

      Host.RunSeconds(World.ScreenSeconds(credits, 1));
      Assert.Contains(HostGui.Drawn, c => c.Kind == "Label" && c.Text == "President" && c.Style == heading);
      Assert.Contains(HostGui.Drawn, c => c.Kind == "Label" && c.Text == "Henry Walsh" && c.Style == name);
      Assert.DoesNotContain("Veltalia Games", HostGui.Texts);

      World.Press(Credits.kReturnKey);
      Assert.Equal(GameSetup.TitleScene, Application.loadedLevelName);
      Assert.Equal("main", SystemGUI.GetCurrentMode());
      Assert.Empty(Host.Exceptions);
    }

    /// <summary>Left alone, the roll goes through every screen (each for its fades, delay and names) and then back to the title by itself.</summary>
    [Fact]
    public void S17_CreditsRollEndsAtTheTitle()
    {
      World.Boot();
      HostGui.Press("Credits");
      World.RunUntil(() => Application.loadedLevelName == GameSetup.CreditsScene, 3f);
      float start = Time.time;
      Credits credits = World.Roll();
      int screens = Credits.m_credits.Count(e => e.StartsWith("b\t"));
      float roll = screens * World.ScreenSeconds(credits, 0) + credits.m_perNameDelay * (Credits.m_credits.Length - screens);
      World.RunUntil(() => Application.loadedLevelName == GameSetup.TitleScene, roll + 5f);
      Assert.InRange(Time.time - start, roll, roll + 2f);
      Host.RunSeconds(1f);
      Assert.Equal("main", SystemGUI.GetCurrentMode());
    }

    // S18 ---------------------------------------------------------------------------

    [Fact]
    public void S18_StrategyGuide()
    {
      GuideRoom guide = GuideRoom.Enter();
      GALDEVEXPaywall.SetFullVersionUnlockedForTest(true);
      try
      {
        World.Click(guide.Open.position);
        Assert.True(StrategyGuide.Open);
        Assert.Equal(1, guide.Guide.m_baseParent.childCount);
        Assert.Equal("Page 1(Clone)", guide.PageShown());
        Assert.Equal("1", guide.Label("Page Number"));
        Assert.Equal("First Steps", guide.Label("Chapter Title"));

        World.Click(guide.Next.position);
        Assert.Equal(1, StrategyGuide.Page);
        Assert.Equal("Page 2(Clone)", guide.PageShown());
        Assert.Equal("2", guide.Label("Page Number"));

        World.Click(guide.Jump.position);
        Assert.Equal(3, StrategyGuide.Page);
        Assert.Equal("Page 4(Clone)", guide.PageShown());
        Assert.Equal("The Cave", guide.Label("Chapter Title"));
        Assert.Equal("Cave Map", guide.Label("Page Title"));
        Assert.False(guide.Next.collider.enabled);

        Transform thumbnail = guide.Guide.m_pageParent.GetChild(0).Find("Thumbnail");
        World.Click(thumbnail.position);
        Host.RunSeconds(0.6f);
        Assert.Equal(new Vector3(2f, 2f, 2f), thumbnail.localScale);
        Assert.NotNull(GameObject.Find("_Blackout"));
        World.Click(new Vector3(-400f, 300f, 0f));
        Host.RunSeconds(0.6f);
        Assert.Equal(Vector3.one, thumbnail.localScale);
        Assert.Null(GameObject.Find("_Blackout"));

        World.Click(guide.Close.position);
        Assert.False(StrategyGuide.Open);
        Assert.Equal(0, guide.Guide.m_pageParent.childCount);
        Assert.Equal(3, guide.Guide.m_pageIndex.Value);
        Assert.Empty(Host.Exceptions);
      }
      finally { GALDEVEXPaywall.SetFullVersionUnlockedForTest(false); }
    }

    /// <summary>The guide's two locks: a demo build stops at its last demo page, and a locked game sends Open to the paywall.</summary>
    [Fact]
    public void S18_DemoPageLimitAndPaywallRefusal()
    {
      GuideRoom guide = GuideRoom.Enter();
      guide.Guide.m_demoGameOption.Value = true;
      GALDEVEXPaywall.SetFullVersionUnlockedForTest(true);
      try
      {
        World.Click(guide.Open.position);
        World.Click(guide.Next.position);
        Assert.Equal(1, StrategyGuide.Page);
        World.Click(guide.Next.position);
        Host.RunSeconds(0.5f);
        Assert.Equal(1, StrategyGuide.Page);
        Assert.Equal("acknowledgeMessage", SystemGUI.GetCurrentMode());
        Assert.Contains(StrategyGuide.kDemoLockout, HostGui.Texts);
        World.Press("OK");
        World.Click(guide.Close.position);
      }
      finally { GALDEVEXPaywall.SetFullVersionUnlockedForTest(false); }

      World.Click(guide.Open.position);
      Assert.False(StrategyGuide.Open);
      Assert.Equal(GALDEVEXPaywall.SceneName, Application.loadedLevelName);
      Assert.Equal(GuideRoom.Scene, GALDEVEXPaywall.ReturnSceneName);
    }

    /// <summary>The extras way into the guide meets the same paywall; the extras menu comes back over it and leads back to the title.</summary>
    [Fact]
    public void S18_ExtrasGuideButtonMeetsThePaywall()
    {
      World.ToExtras();
      World.Press("Strategy Guide");
      Assert.False(StrategyGuide.Open);
      Assert.Equal(GALDEVEXPaywall.SceneName, Application.loadedLevelName);
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      World.Press("Main Menu");
      Assert.Equal("main", SystemGUI.GetCurrentMode());
    }

    [Fact]
    public void S18_BuyGuideLinks()
    {
      World.Boot();
      World.Press("StratGuideUpsellButton");
      Host.Build(() => World.Make("Buy Guide", new Vector3(0f, 0f, -8f), typeof(BuyStratGuideButton), typeof(Sprite), typeof(MeshFilter)));
      Host.Frame();
      World.Click(new Vector3(0f, 0f, -8f));
      string url = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "BuyStratGuideURL.txt"))[0];
      Assert.Equal(new[] { url, url }, Host.OpenedUrls);
    }

    // S19 ---------------------------------------------------------------------------

    [Fact]
    public void S19_UnlockButtonOpensThePaywall()
    {
      World.Boot();
      World.Press("UnlockNowButton2");
      Assert.Equal(GALDEVEXPaywall.SceneName, Application.loadedLevelName);
      Assert.False(GALDEVEXPaywall.IsFullVersionUnlocked());
    }

    [Fact]
    public void S19_PaywalledExitOpensTheUpsell()
    {
      World.Boot();
      OptionBool fullVersion = ScriptableObject.CreateInstance<OptionBool>();
      Host.RegisterScene("Beach", () =>
      {
        World.Room();
        MoveToNodeThroughPaywall exit = World.Make("To Cave", Vector3.zero, typeof(MoveToNodeThroughPaywall)).GetComponent<MoveToNodeThroughPaywall>();
        exit.m_nodeName = "Cave";
        Host.SetField(exit, "m_fullVersionOption", fullVersion);
      });
      World.GoTo("Beach");
      World.Click(Vector3.zero);
      Host.RunSeconds(1.5f);
      Assert.Equal(UpsellScreen.SceneName, Application.loadedLevelName);
      Assert.Equal("Cave", UpsellScreen.TargetNode);
      Assert.Equal("Beach", UpsellScreen.ReturnNode);
      Assert.False(fullVersion.Value);
    }

    // S20 ---------------------------------------------------------------------------

    [Fact]
    public void S20_AdsOnMenuModesAndInterstitial()
    {
      World.Boot();
      Assert.True(galdevex_lorvoza.AreAdsShown());
      World.Press("Options");
      Assert.Equal("settings", SystemGUI.GetCurrentMode());
      Assert.False(galdevex_lorvoza.AreAdsShown());
      World.Press("Ok");
      Assert.True(galdevex_lorvoza.AreAdsShown());
      HostGui.Press("Extras");
      Host.RunSeconds(0.3f);
      Assert.False(galdevex_lorvoza.AreAdsShown());
      Host.RunSeconds(1.5f);
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      Assert.True(galdevex_lorvoza.AreAdsShown());

      // A finished hidden-object scene names itself; the next item acquisition shows one interstitial.
      ItemParade.HOSceneNameToTriggerChartboost = "HO 05 - Market";
      ItemParade.ShowChartboostInterstitial();
      ItemParade.ShowChartboostInterstitial();
      Assert.Single(Host.Log, l => l.Contains("GALDEVEXFuseboxx.ShowMinigameAd()"));
      Assert.Null(ItemParade.HOSceneNameToTriggerChartboost);
    }

    [Fact]
    public void S20_ServiceButtons()
    {
      World.Boot();
      foreach (string[] pair in new[] {
        new[] { "Privacy Policy", "Manager.ShowPrivacy()" }, new[] { "Terms of Use", "Manager.ShowTermsOfService()" },
        new[] { "Free Games", "Manager.ShowMoreGames()" }, new[] { "Tell a Friend", "LORVOZALib.SendFriendTell()" },
        new[] { "Support", "EtceteraAndroid.showAlert(Unable to open page, " } })
      {
        World.Press(pair[0]);
        Assert.Contains(Host.Log, l => l.Contains(pair[1]));
      }
      Assert.Contains(Host.Log, l => l.Contains("Manager.TellAfriend(null, null, null, null, null)"));
      Assert.Contains(Host.Log, l => l.Contains("Manager.LogEvent(\"9\", null)"));
      Assert.DoesNotContain(Host.Log, l => l.Contains("ShowSupport"));
      Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
      World.Press("Support");
      Assert.Contains(Host.Log, l => l.Contains("Manager.ShowSupport()"));
      Assert.Equal("main", SystemGUI.GetCurrentMode());
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void S20_RateTheGame()
    {
      World.Boot();
      Host.RegisterScene("Rating", () => { World.Room(); World.Teaser(); });
      RatingTeaser teaser = null;
      Host.Build(() => { teaser = World.Teaser(); World.RatingQueue(); });
      Host.Frame();
      Assert.Contains(Host.Log, l => l.Contains("LORVOZALibAdapter.setCallbackNames(\"Rating Teaser\", \"AndroidShowTeaser\")"));

      ((ActionQueue)UnityEngine.Object.FindObjectOfType(typeof(ActionQueue))).StartActionQueue();
      Host.Frame();
      Assert.Contains(Host.Log, l => l.Contains("LORVOZALib.RatingOpportunity()"));
      Assert.Contains(Host.Log, l => l.Contains("Manager.RateAppInGame()"));

      teaser.gameObject.SendMessage("AndroidShowTeaser", "");
      Host.RunSeconds(1.5f);
      Assert.Equal("Rating", Application.loadedLevelName);
      Assert.Contains("Enjoying the game?", HostGui.Texts);
      World.Press("Rate");
      Assert.Contains(Host.Log, l => l.Contains("LORVOZALib.RateGameImmediately()"));
      Assert.Contains(Host.Log, l => l.Contains("Manager.RateApp()"));
      Assert.Equal(GameSetup.TitleScene, Application.loadedLevelName);
      Assert.Equal("main", SystemGUI.GetCurrentMode());
    }

    // S21 ---------------------------------------------------------------------------

    [Fact]
    public void S21_StoreSample()
    {
      GameObject sample = null;
      Host.Build(() => sample = World.Make("Store Sample", Vector3.zero, typeof(Example)));
      Host.Frame();
      Assert.NotNull(sample.GetComponent<GALDEVEXGoogle>());
      Assert.DoesNotContain("Show Achievements", HostGui.Texts);

      World.Press("Start Purchase");
      Assert.Contains("[Log] Google Store OnPurchaseAnswer() Failed", Host.Log);
      World.Press("Restore Purchases");
      Assert.Contains("[Log] Google Store OnPurchaseRestoreAnswer() Failed", Host.Log);
      Assert.False(GALDEVEXPaywall.IsFullVersionUnlocked());
    }

    // S23 ---------------------------------------------------------------------------

    [Fact]
    public void S23_CheatPanelSwitchesItselfOff()
    {
      GameObject cheats = null;
      Host.Build(() => cheats = World.Make("Cheats", Vector3.zero, typeof(Cheats)));
      Assert.False(cheats.activeSelf);
      foreach (KeyCode key in new[] { KeyCode.C, KeyCode.H, KeyCode.E, KeyCode.A, KeyCode.T, KeyCode.BackQuote })
      {
        HostInput.PressKey(key);
        Host.Frame();
      }
      Assert.False(Cheats.m_cheatsEnabled);
      Assert.False(Cheats.m_showCheatPanel);
      Assert.DoesNotContain("Close Panel", HostGui.Texts);
    }

    [Fact]
    public void S23_DebugDisplays()
    {
      World.Boot();
      GameObject fps = null;
      Host.Build(() => fps = World.Make("FPS", Vector3.zero, typeof(FPSCounter)));
      Host.RunFrames(30);
      Assert.Equal("FPS: 50", fps.guiText.text);

      // A debug player build hands the log to ErrorDisplay (Node does it when Debug.isDebugBuild).
      Application.RegisterLogCallback(ErrorDisplay.LogHandler);
      Debug.LogError("boom");
      Host.Frame();
      Assert.Contains(HostGui.Texts, t => t.StartsWith("An error has occurred: \nboom"));
      World.Press("OK");
      Assert.DoesNotContain(HostGui.Texts, t => t.StartsWith("An error has occurred"));
    }

    // The world these jobs run in ------------------------------------------------------

    /// <summary>The native wallpaper stand-in's record of SetDesktopWallpaper.</summary>
    static class Wallpaper
    {
      [DllImport("UnitySetWallpaper")] static extern IntPtr GetDesktopWallpaper();
      [DllImport("UnitySetWallpaper")] static extern int GetDesktopWallpaperCount();

      public static string Current { get { return Marshal.PtrToStringUTF8(GetDesktopWallpaper()); } }
      public static int Count { get { return GetDesktopWallpaperCount(); } }
    }

    /// <summary>A scene with the strategy guide: its two chapters of two pages, the open/close/nav buttons and a thumbnail.</summary>
    sealed class GuideRoom
    {
      public const string Scene = "Guide Room";
      public StrategyGuide Guide;
      public Transform Open, Close, Next, Jump;

      public static GuideRoom Enter()
      {
        World.Boot();
        GuideRoom g = new GuideRoom();
        GameObject basePrefab = Host.MakePrefab(() =>
        {
          GameObject root = new GameObject("Guide Base");
          StrategyGuideBase b = root.AddComponent<StrategyGuideBase>();
          b.m_chapterTitle = World.Child(root, "Chapter Title").AddComponent<PixelCorrectSpriteText>();
          b.m_pageTitle = World.Child(root, "Page Title").AddComponent<PixelCorrectSpriteText>();
          b.m_pageNumber = World.Child(root, "Page Number").AddComponent<PixelCorrectSpriteText>();
          return root;
        });
        StrategyGuideChapter[] chapters = { Chapter("First Steps", "Page 1", "Page 2"), Chapter("The Cave", "Page 3", "Page 4") };
        chapters[1].m_pages[1].m_pageTitle = World.Text("Cave Map");
        StateInt page = ScriptableObject.CreateInstance<StateInt>();
        Host.RegisterScene(Scene, () =>
        {
          World.Room().m_sceneHasGUI = true;
          GameObject go = new GameObject("Strategy Guide");
          g.Guide = go.AddComponent<StrategyGuide>();
          g.Guide.m_pageIndex = page;
          g.Guide.m_openSounds = g.Guide.m_closeSounds = g.Guide.m_turnPageSounds = new AudioClip[0];
          g.Guide.m_baseStrategyGuide = basePrefab;
          g.Guide.m_baseParent = World.Child(go, "Base").transform;
          g.Guide.m_pageParent = World.Child(go, "Pages").transform;
          g.Guide.m_chapters = chapters;
          g.Guide.m_demoGameOption = ScriptableObject.CreateInstance<OptionBool>();
          g.Guide.m_surveyGameOption = ScriptableObject.CreateInstance<OptionBool>();
          g.Guide.m_demoMaxPage = 1;
          g.Open = World.Make("Open Guide", new Vector3(-500f, -300f, 0f), typeof(StrategyGuideButton)).transform;
          g.Close = World.Make("Close Guide", new Vector3(500f, 300f, -2f), typeof(StrategyGuideButton)).transform;
          g.Close.GetComponent<StrategyGuideButton>().m_buttonType = StrategyGuideButtonType.Close;
          g.Next = Nav("Next", StrategyGuideNavButtonType.Next, 300f).transform;
          g.Jump = Nav("Jump", StrategyGuideNavButtonType.Jump, 0f).transform;
          g.Jump.GetComponent<StrategyGuideNavButton>().m_jumpToPageName = "cave map";
        });
        World.GoTo(Scene);
        return g;
      }

      static GameObject Nav(string name, StrategyGuideNavButtonType type, float x)
      {
        GameObject go = World.Make(name, new Vector3(x, -300f, -2f), typeof(MeshFilter), typeof(MeshRenderer), typeof(StrategyGuideNavButton));
        go.GetComponent<StrategyGuideNavButton>().m_buttonType = type;
        return go;
      }

      static StrategyGuideChapter Chapter(string title, params string[] pages)
      {
        StrategyGuideChapter c = new StrategyGuideChapter { m_name = title, m_chapterTitle = World.Text(title) };
        c.m_pages = pages.Select(p => new StrategyGuidePage { m_name = p.ToLowerInvariant(), m_prefab = PagePrefab(p) }).ToArray();
        c.m_pages[pages.Length - 1].m_name = title == "The Cave" ? "cave map" : c.m_pages[pages.Length - 1].m_name;
        return c;
      }

      static GameObject PagePrefab(string name)
      {
        return Host.MakePrefab(() =>
        {
          GameObject root = new GameObject(name);
          GameObject thumb = World.Make("Thumbnail", new Vector3(-200f, 0f, -1f), typeof(StrategyGuideThumbnail));
          thumb.transform.parent = root.transform;
          StrategyGuideThumbnail t = thumb.GetComponent<StrategyGuideThumbnail>();
          t.m_enlargedPosition = new Vector3(0f, 0f, -3f);
          t.m_enlargedScale = new Vector3(2f, 2f, 2f);
          return root;
        });
      }

      public string PageShown() { return Guide.m_pageParent.childCount == 1 ? Guide.m_pageParent.GetChild(0).gameObject.name : null; }

      public string Label(string name)
      {
        return Guide.m_baseParent.GetChild(0).Find(name).GetComponent<PixelCorrectSpriteText>().Text;
      }
    }

    /// <summary>Starts the game as the start does (GameSetup, with its extras modules and scenes) and drives it as a player does.</summary>
    static class World
    {
      /// <summary>Starts the game and creates the first profile: the main menu is up.</summary>
      public static void Boot(System.Action settings = null)
      {
        GameSetup.Register();
        if (settings != null) settings();
        GameSetup.Start();
        Host.RunSeconds(GameSetup.MenuDelay + 1f);
        HostInput.SetKeyboardText("Ann");
        HostInput.SubmitKeyboard();
        Host.RunSeconds(1f);
        Assert.Equal("main", SystemGUI.GetCurrentMode());
      }

      public static void ToExtras()
      {
        Boot();
        Press("Extras");
        Assert.Equal("extras", SystemGUI.GetCurrentMode());
      }

      public static void ToExtrasModule(string module)
      {
        ToExtras();
        Press(module);
      }

      /// <summary>Presses a GUI control and lets fades and scene loads finish.</summary>
      public static void Press(string text)
      {
        HostGui.Press(text);
        Host.RunSeconds(2f);
        Assert.False(HostGui.Pending, "nothing drawn as " + text + ":\n" + HostGui.Dump());
      }

      /// <summary>Runs frames until the condition holds (at most the given game time).</summary>
      public static void RunUntil(Func<bool> condition, float seconds)
      {
        for (float end = Time.time + seconds; !condition(); Host.Frame())
          Assert.True(Time.time < end, "timed out in " + Application.loadedLevelName + ":\n" + HostGui.Dump());
      }

      /// <summary>A tap at a world point (through the main camera), as HybridInput sees it.</summary>
      public static void Click(Vector3 world)
      {
        HostInput.SetMousePosition(Camera.main.WorldToScreenPoint(world));
        HostInput.SetMouseButton(0, true);
        Host.Frame();
        HostInput.SetMouseButton(0, false);
        Host.RunFrames(3);
      }

      /// <summary>The game's own way into a scene from the menus.</summary>
      public static void GoTo(string scene)
      {
        SystemGUI.SetStateStack();
        SceneLoader.LoadSceneThroughBlack(scene);
        Host.RunSeconds(2f);
        Assert.Equal(scene, Application.loadedLevelName);
      }

      public static GameObject Child(GameObject parent, string name)
      {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go;
      }

      /// <summary>An object with a 100 x 100 collider at a world point (Button3D and co. require theirs).</summary>
      public static GameObject Make(string name, Vector3 position, params Type[] components)
      {
        GameObject go = new GameObject(name);
        go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        foreach (Type t in components) go.AddComponent(t);
        go.transform.position = position;
        return go;
      }

      public static TaggedText Text(string text)
      {
        TaggedText t = ScriptableObject.CreateInstance<TaggedText>();
        t.text = text;
        return t;
      }

      /// <summary>A menu-less scene's Node and main camera (camera at z -10 looking +z, one unit per normal pixel).</summary>
      public static Node Room()
      {
        Node node = GameSetup.MakeNode(false, false);
        GameSetup.MakeCamera();
        return node;
      }

      /// <summary>The credits scene's roll.</summary>
      public static Credits Roll()
      {
        return (Credits)UnityEngine.Object.FindObjectOfType(typeof(Credits));
      }

      /// <summary>How long a credits screen of that many entries stays: fade in, delay, fade out and gap.</summary>
      public static float ScreenSeconds(Credits c, int entries)
      {
        return 2f * c.m_fadeTime + c.m_baseDelay + c.m_perNameDelay * entries + c.m_betweenEntryDelay;
      }

      public static RatingTeaser Teaser()
      {
        RatingTeaser teaser = new GameObject("Rating Teaser").AddComponent<RatingTeaser>();
        teaser.m_teaserText = Text("Enjoying the game?");
        teaser.m_skin = GameSetup.Skin;
        teaser.m_boxRect = new Rect(440f, 300f, 400f, 200f);
        teaser.m_teaserScene = "Rating";
        teaser.m_returnScene = GameSetup.TitleScene;
        return teaser;
      }

      /// <summary>An action queue that offers rating, as a level's queue would after a milestone.</summary>
      public static ActionQueue RatingQueue()
      {
        GameObject go = new GameObject("Milestone Queue");
        ActionQueue queue = go.AddComponent<ActionQueue>();
        queue.m_actions.Add(go.AddComponent<RatingPromptAction>());
        return queue;
      }
    }
  }
}
