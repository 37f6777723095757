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
  /// with the extras modules signed up to SystemGUI's extras menu and the scenes these jobs reach; the jobs that
  /// play in a level play in the first level of the start (Level), with the HUD and the strategy guide it holds.
  /// </summary>
  public class ExtrasTests : EngineTest, IDisposable
  {
    /// <summary>The extras copy into the documents folder .NET gives, here a temporary one (XDG_DOCUMENTS_DIR) for each test.</summary>
    readonly string m_documents, m_userDocuments = Environment.GetEnvironmentVariable("XDG_DOCUMENTS_DIR");
    /// <summary>
    /// Runs after EngineTest's constructor has reset the host, so the documents variable and
    /// GameSetup's registration land on the fresh engine each test gets.
    /// </summary>
    public ExtrasTests()
    {
      // The assignment inside the call gives m_documents and the variable the same path, the
      // folder whose Wallpapers subfolder S14_Wallpapers lists after saving.
      Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", m_documents = Path.Combine(m_dataPath, "Documents"));
      GameSetup.Register();
    }
    /// <summary>
    /// Puts back the value read when the fields were initialized; if the user had no such variable,
    /// that value is null, and setting null removes the variable again.
    /// </summary>
    public void Dispose() { Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", m_userDocuments); }

    // S13 ---------------------------------------------------------------------------

    [Fact]
    public void S13_ExtrasMenu()
    {
      // Each World.Press lets two seconds of game time pass, so the scene and mode checks after it
      // see finished loads.
      Level.Boot();
      World.Press("Extras");
      Assert.Equal(GameSetup.ExtrasScene, Application.loadedLevelName);
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      foreach (string label in new[] { "Wallpapers", "Soundtrack", "Movies", "Bonus Chapter", "Strategy Guide", "Main Menu" })
        Assert.Contains(label, HostGui.Texts);

      // Opening one module replaces the other: after Soundtrack the wallpaper viewer's clone is
      // gone and the music player's clone exists.
      World.Press("Wallpapers");
      Assert.NotNull(GameObject.Find("Wallpaper Viewer(Clone)"));
      World.Press("Soundtrack");
      Assert.Null(GameObject.Find("Wallpaper Viewer(Clone)"));
      Assert.NotNull(GameObject.Find("Music Player(Clone)"));

      // The way into the strategy guide meets the paywall of the locked game; the extras menu comes back over it.
      World.Press("Strategy Guide");
      // Three separate facts: the guide never opened, the paywall scene is the loaded level, and
      // SystemGUI's mode is still extras.
      Assert.False(StrategyGuide.Open);
      Assert.Equal(GALDEVEXPaywall.SceneName, Application.loadedLevelName);
      Assert.Equal("extras", SystemGUI.GetCurrentMode());

      // Main Menu leaves the paywall scene as well and restores the title, with SystemGUI in its
      // main mode.
      World.Press("Main Menu");
      Assert.Equal(GameSetup.TitleScene, Application.loadedLevelName);
      Assert.Equal("main", SystemGUI.GetCurrentMode());
      Assert.Empty(Host.Exceptions);
    }

    /// <summary>A build whose options leave the collector's edition off never signs the Extras button up.</summary>
    [Fact]
    public void S13_ExtrasButtonNeedsItsOption()
    {
      // Registered before Boot; with this fresh BuildLayerOptions the collector's edition option
      // reads false, and the title offers Credits but no Extras.
      GameSetup.RegisterBuildSetting(ScriptableObject.CreateInstance<BuildLayerOptions>());
      Level.Boot();
      Assert.False(GameSetup.CollectorsEditionOption.Value);
      Assert.Contains("Credits", HostGui.Texts);
      Assert.DoesNotContain("Extras", HostGui.Texts);
    }

    // S14 ---------------------------------------------------------------------------

    [Fact]
    public void S14_Wallpapers()
    {
      World.ToExtrasModule("Wallpapers");
      // Set after the viewer is open, so the Set and Save presses below reach their confirmations
      // instead of the demo notice tested next.
      GameSetup.CEDemoOption.Value = false;
      ExtrasWallpaperViewer viewer = UnityEngine.Object.FindObjectOfType(typeof(ExtrasWallpaperViewer)) as ExtrasWallpaperViewer;
      Assert.Contains("1 / 2", HostGui.Texts);
      // The viewer starts on the first of two wallpapers, with that image's texture already on the
      // renderer's material.
      Assert.Equal(16, viewer.renderer.material.mainTexture.width);

      // Back wraps around: from 2 / 2 the first Back gives 1 / 2, and the second goes round to 2 /
      // 2.
      World.Click(viewer.transform.Find("Next").position);
      Assert.Contains("2 / 2", HostGui.Texts);
      World.Click(viewer.transform.Find("Back").position);
      World.Click(viewer.transform.Find("Back").position);
      Assert.Contains("2 / 2", HostGui.Texts);

      int count = Wallpaper.Count;
      // Set asks first; Yes must raise the count by exactly one, make the shown image (Wallpaper
      // 2.png under streaming assets) the current wallpaper, and return to the extras mode.
      World.Press("Set");
      Assert.Equal("confirmMessage", SystemGUI.GetCurrentMode());
      Assert.Contains(ExtrasWallpaperViewer.kSetConfirmationMessageKey, HostGui.Texts);
      World.Press("Yes");
      Assert.Equal(count + 1, Wallpaper.Count);
      Assert.Equal(Path.Combine(Application.streamingAssetsPath, "Wallpapers", "Wallpaper 2.png"), Wallpaper.Current);
      Assert.Equal("extras", SystemGUI.GetCurrentMode());

      // Back shows wallpaper 1 again; saving it leaves the wallpaper count unchanged, and the
      // documents listing is sorted because Directory.GetFiles gives no set order.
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
      // No option is changed here, so the demo setting is the start's default, which this
      // assertion pins as on.
      Assert.True(GameSetup.CEDemoOption.Value);
      int count = Wallpaper.Count;
      // Each button answers with the acknowledge message carrying the viewer's unavailable key,
      // and OK closes it before the next press.
      foreach (string button in new[] { "Set", "Save" })
      {
        World.Press(button);
        Assert.Equal("acknowledgeMessage", SystemGUI.GetCurrentMode());
        Assert.Contains(ExtrasWallpaperViewer.kContentUnavailableKey, HostGui.Texts);
        World.Press("OK");
      }
      Assert.Equal(count, Wallpaper.Count);

      // The module switch happens inside the extras menu, so the Save pressed next belongs to the
      // music player.
      World.Press("Soundtrack");
      World.Press("Save");
      Assert.Contains(ExtrasMusicPlayer.kContentUnavailableKey, HostGui.Texts);
      World.Press("OK");
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      // No log line mentions copying a file, so neither the wallpaper saves nor the music save
      // reached a copy.
      Assert.DoesNotContain(Host.Log, l => l.Contains("Copying file"));
    }

    // S15 ---------------------------------------------------------------------------

    [Fact]
    public void S15_SoundtrackPlayer()
    {
      World.ToExtrasModule("Soundtrack");
      // Demo off, so the Save below is confirmed instead of refused.
      GameSetup.CEDemoOption.Value = false;
      AudioManager audio = UnityEngine.Object.FindObjectOfType(typeof(AudioManager)) as AudioManager;
      Assert.Contains("Main Theme", HostGui.Texts);

      World.Press("Play");
      // Assert.Same requires the very clip GameSetup made, not an equal one; while it plays, the
      // Play label becomes Stop.
      Assert.Same(GameSetup.SoundtrackTrack, audio.m_BGMAudioSource.clip);
      Assert.True(audio.m_BGMAudioSource.isPlaying);
      Assert.Contains("Stop", HostGui.Texts);

      World.Press("Stop");
      // Only checks that the soundtrack clip left the source, not what replaced it.
      Assert.NotSame(GameSetup.SoundtrackTrack, audio.m_BGMAudioSource.clip);
      Assert.Contains("Play", HostGui.Texts);

      World.Press("Save");
      Assert.Contains(ExtrasMusicPlayer.kSaveConfirmationMessageKey, HostGui.Texts);
      World.Press("Yes");
      // The log line must end with the forward-slash path Music/Main Theme.mp3, so the copied file
      // keeps the soundtrack's name.
      Assert.Contains(Host.Log, l => l.Contains("Copying file to Documents folder: ") && l.EndsWith("Music/Main Theme.mp3"));
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      Assert.Empty(Host.Exceptions);
    }

    // S16 ---------------------------------------------------------------------------

    [Fact]
    public void S16_MovieGallery()
    {
      World.ToExtrasModule("Movies");
      // With CECompleteVar not set, Movies answers with the acknowledge message and makes no
      // player clone.
      Assert.Equal("acknowledgeMessage", SystemGUI.GetCurrentMode());
      Assert.Contains(ExtrasMoviePlayer.kContentUnavailableKey, HostGui.Texts);
      Assert.Null(GameObject.Find("Movie Player(Clone)"));
      World.Press("OK");

      // The variable is set directly after OK has closed the notice, and then the same button
      // opens the gallery.
      GameSetup.CECompleteVar.Value = true;
      World.Press("Movies");
      Assert.NotNull(GameObject.Find("Movie Player(Clone)"));
      Assert.Contains("1 / 1", HostGui.Texts);
      // HostGui.Press does not wait, so the timing is exact: 0.5 seconds in, the movie plays with
      // an empty state stack and no Play Movie button; at 0.5 + 1.5 = 2 seconds the stack holds
      // only extras again.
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
      // Locked until SECompleteVar is true: the notice shows and CEChapterBegunVar stays false.
      Assert.Equal("acknowledgeMessage", SystemGUI.GetCurrentMode());
      Assert.Contains(BonusChapterButton.kContentUnavailableKey, HostGui.Texts);
      World.Press("OK");
      Assert.False(GameSetup.CEChapterBegunVar.Value);

      GameSetup.SECompleteVar.Value = true;
      // Once unlocked, the press marks the chapter begun, loads FirstCEScene and empties
      // SystemGUI's state stack.
      World.Press("Bonus Chapter");
      Assert.True(GameSetup.CEChapterBegunVar.Value);
      Assert.Equal(GameSetup.FirstCEScene, Application.loadedLevelName);
      Assert.Empty(SystemGUI.ReturnStateStack());
    }

    // S17 ---------------------------------------------------------------------------

    [Fact]
    public void S17_Credits()
    {
      Level.Boot();
      // HostGui.Press does not wait, so RunUntil gives the credits scene up to three seconds to
      // load before the roll is looked up.
      HostGui.Press("Credits");
      Level.RunUntil(() => Application.loadedLevelName == GameSetup.CreditsScene, 3f);
      Credits credits = World.Roll();
      // The expected styles are read from the roll itself, so the label checks hold whatever the
      // styles are named.
      string heading = credits.m_headingStyle, name = credits.m_nameStyle;
      // A quarter second into the first screen, its name is drawn in the name style and the next
      // screen's heading is not drawn yet.
      Host.RunSeconds(0.25f);
      Assert.Contains(HostGui.Drawn, c => c.Kind == "Label" && c.Text == "Veltalia Games" && c.Style == name);
      Assert.DoesNotContain("President", HostGui.Texts);

      // One screen of one entry later, the test is a quarter second into the second screen: its
      // heading and name are drawn in their styles, and the first screen's name is gone.
      Host.RunSeconds(World.ScreenSeconds(credits, 1));
      Assert.Contains(HostGui.Drawn, c => c.Kind == "Label" && c.Text == "President" && c.Style == heading);
      Assert.Contains(HostGui.Drawn, c => c.Kind == "Label" && c.Text == "Henry Walsh" && c.Style == name);
      Assert.DoesNotContain("Veltalia Games", HostGui.Texts);

      // Pressing the return control ends the roll early and brings back the title with SystemGUI's
      // main mode.
      World.Press(Credits.kReturnKey);
      Assert.Equal(GameSetup.TitleScene, Application.loadedLevelName);
      Assert.Equal("main", SystemGUI.GetCurrentMode());

      // Left alone, the roll goes through every screen (each for its fades, delay and names) and then back to the title by itself.
      HostGui.Press("Credits");
      Level.RunUntil(() => Application.loadedLevelName == GameSetup.CreditsScene, 3f);
      float start = Time.time;
      credits = World.Roll();
      // A line beginning with b and a tab starts a screen; every other line counts as a name.
      int screens = Credits.m_credits.Count(e => e.StartsWith("b\t"));
      // Each screen adds its fades, base delay and gap, and each name adds the per-name delay;
      // with 3 screens among 10 lines, roll = 3 × ScreenSeconds(credits, 0) + 7 × m_perNameDelay.
      float roll = screens * World.ScreenSeconds(credits, 0) + credits.m_perNameDelay * (Credits.m_credits.Length - screens);
      // RunUntil allows five seconds beyond the expected roll, while the assertion requires the
      // title to arrive between roll and roll + 2 seconds after start.
      Level.RunUntil(() => Application.loadedLevelName == GameSetup.TitleScene, roll + 5f);
      Assert.InRange(Time.time - start, roll, roll + 2f);
      // One more second lets the return finish before the mode is checked.
      Host.RunSeconds(1f);
      Assert.Equal("main", SystemGUI.GetCurrentMode());
      Assert.Empty(Host.Exceptions);
    }

    // S18 ---------------------------------------------------------------------------

    [Fact]
    public void S18_StrategyGuide()
    {
      Level.Play();
      // Demo off, so Next is not stopped at the demo's page limit.
      GameSetup.CEDemoOption.Value = false;
      StrategyGuide guide = Guide();
      // The unlock holds only inside try; finally locks again even when an assertion throws.
      GALDEVEXPaywall.SetFullVersionUnlockedForTest(true);
      try
      {
        Level.Click(GuideButton());
        Assert.True(StrategyGuide.Open);
        // Opening builds one frame under m_baseParent and the first page's clone under
        // m_pageParent.
        Assert.Equal(1, guide.m_baseParent.childCount);
        Assert.Equal("Page 1(Clone)", PageShown(guide));
        Assert.Equal("1", Label(guide, "Page Number"));
        Assert.Equal("First Steps", Label(guide, "Chapter Title"));

        // StrategyGuide.Page counts from zero while the Page Number label counts from one: after
        // Next, Page is 1 and the label reads 2.
        Level.Click(Frame(guide, "Next").position);
        Assert.Equal(1, StrategyGuide.Page);
        Assert.Equal("Page 2(Clone)", PageShown(guide));
        Assert.Equal("2", Label(guide, "Page Number"));

        // Maps jumps to page index 3, the cave map, and updates both titles; Next's collider is
        // off there, and Physics.Raycast skips disabled colliders, so a tap on it hits nothing.
        Level.Click(Frame(guide, "Maps").position);
        Assert.Equal(3, StrategyGuide.Page);
        Assert.Equal("Cave Map(Clone)", PageShown(guide));
        Assert.Equal("The Cave", Label(guide, "Chapter Title"));
        Assert.Equal("Cave Map", Label(guide, "Page Title"));
        Assert.False(Frame(guide, "Next").collider.enabled);

        // The thumbnail is a child of the one page clone; 0.6 seconds after a click on it, it
        // stands at scale 2 with a _Blackout object present.
        Transform thumbnail = guide.m_pageParent.GetChild(0).Find("Thumbnail");
        Level.Click(thumbnail.position);
        Host.RunSeconds(0.6f);
        Assert.Equal(new Vector3(2f, 2f, 2f), thumbnail.localScale);
        Assert.NotNull(GameObject.Find("_Blackout"));
        // A tap far from the thumbnail ends the zoom: its scale goes back to one and the blackout
        // object is destroyed.
        Level.Click(new Vector3(-400f, 300f, 0f));
        Host.RunSeconds(0.6f);
        Assert.Equal(Vector3.one, thumbnail.localScale);
        Assert.Null(GameObject.Find("_Blackout"));

        // Closing destroys the pages but keeps the index at 3, and the saved vars hold that index
        // as a tab-separated line.
        Level.Click(Frame(guide, "Close Guide").position);
        Assert.False(StrategyGuide.Open);
        Assert.Equal(0, guide.m_pageParent.childCount);
        Assert.Equal(3, guide.m_pageIndex.Value);
        Assert.Contains("strategy guide page\t3", Level.SavedLines("vars"));
        Assert.Empty(Host.Exceptions);
      }
      finally { GALDEVEXPaywall.SetFullVersionUnlockedForTest(false); }
    }

    /// <summary>The guide's two locks: a demo build stops at its last demo page, and a locked game sends Open to the paywall.</summary>
    [Fact]
    public void S18_DemoPageLimitAndPaywallRefusal()
    {
      Level.Play();
      // No option is changed, so this test relies on the start being a demo.
      Assert.True(GameSetup.CEDemoOption.Value);
      StrategyGuide guide = Guide();
      GALDEVEXPaywall.SetFullVersionUnlockedForTest(true);
      try
      {
        Level.Click(GuideButton());
        // The first Next reaches page 1; the second is refused, leaving Page at 1 and showing the
        // kDemoLockout notice after half a second.
        Level.Click(Frame(guide, "Next").position);
        Assert.Equal(1, StrategyGuide.Page);
        Level.Click(Frame(guide, "Next").position);
        Host.RunSeconds(0.5f);
        Assert.Equal(1, StrategyGuide.Page);
        Assert.Equal("acknowledgeMessage", SystemGUI.GetCurrentMode());
        Assert.Contains(StrategyGuide.kDemoLockout, HostGui.Texts);
        // OK dismisses the notice, and Close Guide shuts the guide while the game is still
        // unlocked.
        Level.Press("OK");
        Level.Click(Frame(guide, "Close Guide").position);
      }
      finally { GALDEVEXPaywall.SetFullVersionUnlockedForTest(false); }

      // With the unlock off again, the HUD button leaves the guide shut, loads the paywall scene
      // and records StartScene as the scene to return to.
      Level.Click(GuideButton());
      Assert.False(StrategyGuide.Open);
      Assert.Equal(GALDEVEXPaywall.SceneName, Application.loadedLevelName);
      Assert.Equal(GameSetup.StartScene, GALDEVEXPaywall.ReturnSceneName);
    }

    /// <summary>Where the HUD's Strategy Guide Button stands (SystemGUI's extras button of the guide has the same name).</summary>
    static Vector3 GuideButton() { return Level.At("Strategy Guide Button"); }

    /// <summary>
    /// FindObjectOfType gives the first StrategyGuide; with none, casting null gives null and the
    /// first member access throws.
    /// </summary>
    static StrategyGuide Guide() { return (StrategyGuide)UnityEngine.Object.FindObjectOfType(typeof(StrategyGuide)); }

    /// <summary>A button or label of the guide's frame (made when the guide opens).</summary>
    static Transform Frame(StrategyGuide guide, string name) { return guide.m_baseParent.GetChild(0).Find(name); }

    /// <summary>
    /// Null unless exactly one page child exists, so a comparison also fails when an old page
    /// stayed behind.
    /// </summary>
    static string PageShown(StrategyGuide guide) { return guide.m_pageParent.childCount == 1 ? guide.m_pageParent.GetChild(0).gameObject.name : null; }

    /// <summary>
    /// A missing child or a missing PixelCorrectSpriteText makes this throw instead of returning a
    /// wrong text.
    /// </summary>
    static string Label(StrategyGuide guide, string name) { return Frame(guide, name).GetComponent<PixelCorrectSpriteText>().Text; }

    [Fact]
    public void S18_BuyGuideLinks()
    {
      Level.Boot();
      // The upsell button is pressed through SystemGUI by its control text; the title's buy button
      // is tapped as a world object.
      World.Press("StratGuideUpsellButton");
      // The title's buy button, on the main menu.
      World.Click(GameObject.Find("Buy Strategy Guide").transform.position);
      // The expected address is the first line of BuyStratGuideURL.txt in streaming assets; the
      // two buttons must open it once each, and nothing else may be opened.
      string url = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "BuyStratGuideURL.txt"))[0];
      Assert.Equal(new[] { url, url }, Host.OpenedUrls);
      Assert.Empty(Host.Exceptions);
    }

    // S19 ---------------------------------------------------------------------------

    [Fact]
    public void S19_UnlockButtonOpensThePaywall()
    {
      Level.Boot();
      // Unlock Now only loads the paywall scene; the game stays locked.
      World.Press("UnlockNowButton2");
      Assert.Equal(GALDEVEXPaywall.SceneName, Application.loadedLevelName);
      Assert.False(GALDEVEXPaywall.IsFullVersionUnlocked());
    }

    [Fact]
    public void S19_PaywalledExitOpensTheUpsell()
    {
      // A fresh OptionBool is handed to the exit as its full-version option; it is still false at
      // the end, so passing through the exit never set it.
      OptionBool fullVersion = ScriptableObject.CreateInstance<OptionBool>();
      Level.FirstLevel(node =>
      {
        // The exit hotspot sits at the world origin, where the later click lands, and targets the
        // node named Cave.
        MoveToNodeThroughPaywall exit = Level.Hotspot("To Cave", Vector3.zero).AddComponent<MoveToNodeThroughPaywall>();
        exit.m_nodeName = "Cave";
        Host.SetField(exit, "m_fullVersionOption", fullVersion);
      });
      Level.Play();
      Level.Click(Vector3.zero);
      // After 1.5 seconds the upsell scene is loaded, holds Cave as its target, and keeps
      // StartScene as the node to return to.
      Host.RunSeconds(1.5f);
      Assert.Equal(UpsellScreen.SceneName, Application.loadedLevelName);
      Assert.Equal("Cave", UpsellScreen.TargetNode);
      Assert.Equal(GameSetup.StartScene, UpsellScreen.ReturnNode);
      Assert.False(fullVersion.Value);
    }

    // S20 ---------------------------------------------------------------------------

    [Fact]
    public void S20_AdsOnMenuModesAndInterstitial()
    {
      // Two items, each enabled by its own bool variable, are given to the level before Boot.
      InventoryItem coin = Level.Item("Coin", true, Level.Bool("got Coin")), ring = Level.Item("Ring", true, Level.Bool("got Ring"));
      Level.Items(new[] { coin, ring });
      Level.Boot();
      // Ads show on the title, hide while the settings mode is up, and show again after Ok.
      Assert.True(galdevex_lorvoza.AreAdsShown());
      World.Press("Options");
      Assert.Equal("settings", SystemGUI.GetCurrentMode());
      Assert.False(galdevex_lorvoza.AreAdsShown());
      World.Press("Ok");
      Assert.True(galdevex_lorvoza.AreAdsShown());
      // HostGui.Press does not wait: 0.3 seconds in, during the change to extras, ads are hidden;
      // by 1.8 seconds the extras mode is up and ads show again.
      HostGui.Press("Extras");
      Host.RunSeconds(0.3f);
      Assert.False(galdevex_lorvoza.AreAdsShown());
      Host.RunSeconds(1.5f);
      Assert.Equal("extras", SystemGUI.GetCurrentMode());
      Assert.True(galdevex_lorvoza.AreAdsShown());

      // In a level: a finished hidden-object scene names itself; the next item acquisition (an item of its parade, taken
      // from the presentation) shows one interstitial, and the one after it none.
      World.Press("Main Menu");
      Level.ToFirstLevel();
      // Naming a finished HO scene arms one interstitial; the field is null after the first item,
      // which is why the second item brings none.
      ItemParade.HOSceneNameToTriggerChartboost = "HO 05 - Market";
      foreach (InventoryItem item in new[] { coin, ring })
      {
        // Each item is presented, the tap at (300, 200) takes it from the presentation, and two
        // seconds later it is shown exactly once.
        ItemPresentation.DisplayHOItem(item, item.m_enablers[0]);
        Host.RunSeconds(1f);
        Level.Click(new Vector3(300f, 200f, 0f));
        Host.RunSeconds(2f);
        Assert.Single(Level.Shown(item));
      }
      // Exactly one minigame ad call appears in the log across both items.
      Assert.Single(Host.Log, l => l.Contains("GALDEVEXFuseboxx.ShowMinigameAd()"));
      Assert.Null(ItemParade.HOSceneNameToTriggerChartboost);
    }

    [Fact]
    public void S20_ServiceButtons()
    {
      Level.Boot();
      // Each pair is a button label and a log fragment its press must produce; Support, pressed
      // while the host reports no network, gives the alert text instead of opening the page.
      foreach (string[] pair in new[] {
        new[] { "Privacy Policy", "Manager.ShowPrivacy()" }, new[] { "Terms of Use", "Manager.ShowTermsOfService()" },
        new[] { "Free Games", "Manager.ShowMoreGames()" }, new[] { "Tell a Friend", "LORVOZALib.SendFriendTell()" },
        new[] { "Support", "EtceteraAndroid.showAlert(Unable to open page, " } })
      {
        World.Press(pair[0]);
        Assert.Contains(Host.Log, l => l.Contains(pair[1]));
      }
      // The presses also log a TellAfriend call with five null arguments and a LogEvent call with
      // "9" and null.
      Assert.Contains(Host.Log, l => l.Contains("Manager.TellAfriend(null, null, null, null, null)"));
      Assert.Contains(Host.Log, l => l.Contains("Manager.LogEvent(\"9\", null)"));
      Assert.DoesNotContain(Host.Log, l => l.Contains("ShowSupport"));
      // Support showed nothing without a network; once the host reports a LAN connection, the same
      // button logs ShowSupport and the main mode stays up.
      Host.InternetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
      World.Press("Support");
      Assert.Contains(Host.Log, l => l.Contains("Manager.ShowSupport()"));
      Assert.Equal("main", SystemGUI.GetCurrentMode());
      Host.Focus(false);                                   // the publisher's library follows the app's pause and resume
      Assert.Contains(Host.Log, l => l.Contains("Manager.onPause()"));
      // Losing focus logs only onPause; onResume appears only after focus comes back.
      Assert.DoesNotContain(Host.Log, l => l.Contains("Manager.onResume()"));
      Host.Focus(true);
      Assert.Contains(Host.Log, l => l.Contains("Manager.onResume()"));
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void S20_RateTheGame()
    {
      // The Rating scene that the teaser loads is built as a menu-less room holding its own
      // teaser.
      Host.RegisterScene("Rating", () => { World.Room(); World.Teaser(); });
      // Captured from the level callback, so the test can send the library's callback to that
      // teaser.
      RatingTeaser teaser = null;
      Level.FirstLevel(node =>
      {
        teaser = World.Teaser();
        // A milestone of the level: its queue offers rating.
        GameObject root = new GameObject("Room");
        MetaState meta = Level.Meta(root);
        GameObject milestone = Level.Hotspot("Milestone", new Vector3(0f, 100f, 0f), root);
        // A click on the milestone runs a queue whose only action is the rating prompt.
        milestone.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, Level.Queue(milestone, milestone.AddComponent<RatingPromptAction>()));
      });
      Level.Play();
      // Play must register the teaser's object name and method with the adapter; the SendMessage
      // below uses the same two names.
      Assert.Contains(Host.Log, l => l.Contains("LORVOZALibAdapter.setCallbackNames(\"Rating Teaser\", \"AndroidShowTeaser\")"));

      // The click lands on the milestone at (0, 100); one frame is enough for both rating calls to
      // appear in the log.
      Level.Click(new Vector3(0f, 100f, 0f));
      Host.Frame();
      Assert.Contains(Host.Log, l => l.Contains("LORVOZALib.RatingOpportunity()"));
      Assert.Contains(Host.Log, l => l.Contains("Manager.RateAppInGame()"));

      // Acts as the library calling back: 1.5 seconds later the Rating scene is loaded and the
      // teaser text is drawn.
      teaser.gameObject.SendMessage("AndroidShowTeaser", "");
      Host.RunSeconds(1.5f);
      Assert.Equal("Rating", Application.loadedLevelName);
      Assert.Contains("Enjoying the game?", HostGui.Texts);
      // Rate logs both rating calls and goes to the title scene set as m_returnScene, with
      // SystemGUI's main mode.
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
      // Built through the host, the sample has its GALDEVEXGoogle component after one frame and
      // draws no achievements button.
      Host.Build(() => sample = Make("Store Sample", typeof(Example)));
      Host.Frame();
      Assert.NotNull(sample.GetComponent<GALDEVEXGoogle>());
      Assert.DoesNotContain("Show Achievements", HostGui.Texts);

      // Each store request logs a failed answer, and the paywall stays locked after both.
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
      Host.Build(() => cheats = Make("Cheats", typeof(Cheats)));
      // Right after the build, the panel object is already inactive.
      Assert.False(cheats.activeSelf);
      // The keys are pressed one per frame, ending with the back quote; afterwards neither cheats
      // nor the panel are on, and the panel's close button is not drawn.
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
      Level.Boot();
      GameObject fps = null;
      Host.Build(() => fps = Make("FPS", typeof(FPSCounter)));
      // Thirty frames pass before the reading, and the expected text is exact.
      Host.RunFrames(30);
      Assert.Equal("FPS: 50", fps.guiText.text);

      // A debug player build hands the log to ErrorDisplay (Node does it when Debug.isDebugBuild).
      Application.RegisterLogCallback(ErrorDisplay.LogHandler);
      // With the handler registered, LogError reaches ErrorDisplay; one frame later its message
      // starts with the fixed prefix, a newline and the logged text, and OK removes it.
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

      /// <summary>
      /// Marshal.PtrToStringUTF8 turns a null pointer into null, so Current is null when the
      /// library returns no path.
      /// </summary>
      public static string Current { get { return Marshal.PtrToStringUTF8(GetDesktopWallpaper()); } }
      public static int Count { get { return GetDesktopWallpaperCount(); } }
    }

    /// <summary>Starts the game as the start does (GameSetup, with its extras modules and scenes) and drives it as a player does.</summary>
    static class World
    {
      public static void ToExtras()
      {
        // The mode assertion makes a test fail on the way into the extras rather than at its first
        // module press.
        Level.Boot();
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
        // Two seconds of game time cover fades and loads; if Pending is still true, no drawn
        // control carried the text, and the failure message includes the host's dump of what was
        // drawn.
        HostGui.Press(text);
        Host.RunSeconds(2f);
        Assert.False(HostGui.Pending, "nothing drawn as " + text + ":\n" + HostGui.Dump());
      }

      /// <summary>A tap at a world point (through the main camera), as HybridInput sees it.</summary>
      public static void Click(Vector3 world)
      {
        // Three frames let the tap be read and its result applied before the caller checks.
        Level.Click(world);
        Host.RunFrames(3);
      }

      public static TaggedText Text(string text)
      {
        // A TaggedText asset holding the literal text, used here for the teaser's message.
        TaggedText t = ScriptableObject.CreateInstance<TaggedText>();
        t.text = text;
        return t;
      }

      /// <summary>A menu-less scene's Node and the start's main camera.</summary>
      public static Node Room()
      {
        // Gives a scene a Node without menus and the camera the start uses.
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
        // For 1 entry with fade 1, base delay 2, per-name delay 0.5 and gap 1: 2 × 1 + 2 + 0.5 × 1
        // + 1 = 5.5 seconds; with 0 entries the name term drops out.
        return 2f * c.m_fadeTime + c.m_baseDelay + c.m_perNameDelay * entries + c.m_betweenEntryDelay;
      }

      public static RatingTeaser Teaser()
      {
        // The teaser loads the Rating scene that S20_RateTheGame registers and returns to the
        // title; its object name matches the callback target the adapter logs.
        RatingTeaser teaser = new GameObject("Rating Teaser").AddComponent<RatingTeaser>();
        teaser.m_teaserText = Text("Enjoying the game?");
        teaser.m_skin = GameSetup.Skin;
        teaser.m_boxRect = new Rect(440f, 300f, 400f, 200f);
        teaser.m_teaserScene = "Rating";
        teaser.m_returnScene = GameSetup.TitleScene;
        return teaser;
      }
    }
  }
}
