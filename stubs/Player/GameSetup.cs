// The start of the game as Unity's scenes and assets would hold it: the scenes the Player loads (boot,
// title, the first level, extras, credits, the paywall and upsell placeholders), the Resources prefabs
// Node.Awake instantiates (EngineTitleInitPrefabs, PlatformTitleInitPrefabs, TitleInitPrefabs,
// GameInitPrefabs) and the build-settings assets the game loads from Resources. Objects and field values
// only, set the way a scene load sets serialized fields; the game's own classes do everything else.
// Public, so the tests build the same start.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

public static partial class GameSetup
{
  // Scene names ---------------------------------------------------------------

  /// <summary>First scene: copies the translation files (LocalText), then loads the title.</summary>
  const string BootScene = "boot";
  /// <summary>The title scene (SystemGUI.m_titleSceneName; FocusWatch never pauses in it).</summary>
  public const string TitleScene = "title";
  /// <summary>PlayButton.m_startScene: the first level, a scene with only its Node and camera here.</summary>
  public const string StartScene = "Intro";
  /// <summary>PlayButton/CreditsButton.m_creditsScene: the credits roll with its Credits component.</summary>
  public const string CreditsScene = "credits";
  /// <summary>ExtrasButton.m_extrasScene: the extras scene with its ExtrasController.</summary>
  public const string ExtrasScene = "extras";
  /// <summary>BonusChapterButton.m_firstCEScene / m_lastCEScene: the collector's-edition chapter (not registered here).</summary>
  public const string FirstCEScene = "Bonus Arrival";
  const string LastCEScene = "Bonus Finale";

  /// <summary>Title delay before the main menu (TitleScreenLauncher.m_delayBeforeMenuAppears).</summary>
  public const float MenuDelay = 0.5f;
  /// <summary>SystemGUI.m_guiTransitionDuration: each half of a menu fade.</summary>
  const float GuiTransition = 0.15f;

  // Assets of the last Register (fresh each time) --------------------------------

  /// <summary>StateManager.m_profileLocationVar, also PlayButton's and BonusChapterButton's.</summary>
  public static StateString LocationVar { get; private set; }
  public static StateInt HOSeedVar { get; private set; }
  static StateBool TrueVar { get; set; }
  /// <summary>Standard edition complete (PlayButton.m_SECompleteVar).</summary>
  public static StateBool SECompleteVar { get; private set; }
  public static StateBool CECompleteVar { get; private set; }
  public static StateBool CEChapterBegunVar { get; private set; }
  /// <summary>Subtitles.ShowDialog.</summary>
  static StateBool ShowDialogVar { get; set; }
  /// <summary>The completers the shipped challenge graph (Resources/ChallengeGraph, read by StaticInit) names.</summary>
  public static StateBool[] ChallengeVars { get; private set; }
  /// <summary>InventoryItemTabManager.m_inventoryTabManagerIdStateVar.</summary>
  static StateInt InventoryTabIdsVar { get; set; }
  /// <summary>StrategyGuide.m_pageIndex: the last page read.</summary>
  static StateInt GuidePageVar { get; set; }
  /// <summary>The first level's visited flag (Node sets it; the map's node for the level shows once it is set).</summary>
  static StateBool VisitedStartVar { get; set; }
  /// <summary>The game's inventory items and task tabs (InventoryItemTabManager.m_itemList, m_tabList): none in this build.</summary>
  static InventoryItemList ItemList { get; set; }
  static InventoryItemTabList TabList { get; set; }

  /// <summary>The collector's-edition option: given true by the build layer's option set (BuildLayerOptions).</summary>
  public static OptionBool CollectorsEditionOption { get; private set; }
  /// <summary>
  /// The demo option the extras viewers check (m_isCEDemo), given true by the build layer's option set
  /// (BuildLayerOptions): true: this start is the collector's edition demo (wallpaper Set/Save and track
  /// Save answer "not available in demo"); a test sets it false by its own call to see the full edition's copies.
  /// </summary>
  public static OptionBool CEDemoOption { get; private set; }

  public static GUISkin Skin { get; private set; }

  public static AudioClip TitleMusic { get; private set; }
  public static AudioClip IntroMusic { get; private set; }
  public static AudioClip IntroAmbience { get; private set; }
  /// <summary>SettingsMenu.m_adjustVolumeNoise.</summary>
  public static AudioClip AdjustVolumeNoise { get; private set; }
  public static AudioClip TransitionSound { get; private set; }
  /// <summary>The soundtrack's one track; its file is Assets/StreamingAssets/Music/Main Theme.mp3 (the name must match).</summary>
  public static AudioClip SoundtrackTrack { get; private set; }

  // Registration --------------------------------------------------------------

  /// <summary>Registers everything with the stand-in (after Host.Reset): assets, prefabs and scenes.</summary>
  public static void Register()
  {
    MakeAssets();

    RegisterBuildSetting(MakeLocalizationSettings(LocalizationMode.Development, true, "English", "English", "French"));
    RegisterBuildSetting(MakeProfileSettings(true));
    RegisterBuildSetting(MakeBuildLayerOptions());
    RegisterBuildSetting(ScriptableObject.CreateInstance<OptionDebugSettings>());
    // The project's layer settings: the user layers that Cursed and CursedTransition look up by name.
    HostPhysics.SetLayerName(10, "Clean");
    HostPhysics.SetLayerName(11, "Cursed");

    RegisterPrefab("EngineTitleInitPrefabs/StateManager", BuildStateManager);
    RegisterPrefab("EngineTitleInitPrefabs/AudioManager", BuildAudioManager);
    RegisterPrefab("EngineTitleInitPrefabs/DifficultyManager", BuildDifficultyManager);
    RegisterPrefab("EngineTitleInitPrefabs/CursorController", BuildCursorController);
    RegisterPrefab("EngineTitleInitPrefabs/HybridInput", () => Persistent("HybridInput", typeof(HybridInput)));
    RegisterPrefab("EngineTitleInitPrefabs/FullscreenFader", BuildFullscreenFader);
    RegisterPrefab("EngineTitleInitPrefabs/SkippableLockout", () => Persistent("SkippableLockout", typeof(SkippableLockout)));
    RegisterPrefab("EngineTitleInitPrefabs/TransitionSounds", BuildTransitionSounds);
    RegisterPrefab("EngineTitleInitPrefabs/PopupMessageDisplay", BuildPopupMessageDisplay);
    RegisterPrefab("EngineTitleInitPrefabs/SaveGameSettingsOnExit", () => Persistent("SaveGameSettingsOnExit", typeof(SaveGameSettingsOnExit)));
    RegisterPrefab("EngineTitleInitPrefabs/ErrorDisplay", BuildErrorDisplay);
    RegisterPrefab("PlatformTitleInitPrefabs/Platform", BuildPlatform);
    RegisterPrefab("TitleInitPrefabs/SystemGUI", BuildSystemGUI);
    RegisterGameInitPrefabs();

    Host.RegisterScene(BootScene, BuildBootScene);
    Host.RegisterScene(TitleScene, BuildTitleScene);
    Host.RegisterScene(StartScene, BuildStartScene);
    Host.RegisterScene(ExtrasScene, BuildExtrasScene);
    Host.RegisterScene(CreditsScene, BuildCreditsScene);
    Host.RegisterScene(GALDEVEXPaywall.SceneName, BuildPlaceholderScene);
    Host.RegisterScene(UpsellScreen.SceneName, BuildPlaceholderScene);
  }

  /// <summary>Loads the first scene, as the player starts scene 0.</summary>
  public static void Start()
  {
    Host.LoadFirstScene(BootScene);
  }

  /// <summary>Registers a build-settings asset where BuildSettings&lt;T&gt; loads it: Resources/Build Settings/&lt;type&gt;.</summary>
  public static void RegisterBuildSetting(ScriptableObject settings)
  {
    Host.RegisterAsset("Build Settings/" + settings.GetType().ToString(), settings);
  }

  public static LocalizationSettings MakeLocalizationSettings(LocalizationMode mode, bool detectLanguage, string defaultLanguage, params string[] languages)
  {
    LocalizationSettings settings = ScriptableObject.CreateInstance<LocalizationSettings>();
    settings.name = "LocalizationSettings";
    Host.SetField(settings, "m_mode", mode);
    Host.SetField(settings, "m_detectLanguage", detectLanguage);
    Host.SetField(settings, "m_defaultLanguage", defaultLanguage);
    Host.SetField(settings, "m_availableLanguages", languages);
    return settings;
  }

  public static ProfileSettings MakeProfileSettings(bool allowMultipleProfiles)
  {
    ProfileSettings settings = ScriptableObject.CreateInstance<ProfileSettings>();
    settings.name = "ProfileSettings";
    Host.SetField(settings, "m_allowMultipleProfiles", allowMultipleProfiles);
    return settings;
  }

  static BuildLayerOptions MakeBuildLayerOptions()
  {
    BuildLayerOptions options = ScriptableObject.CreateInstance<BuildLayerOptions>();
    options.name = "BuildLayerOptions";
    OptionSet build = new OptionSet();
    build.m_name = "Collector's Edition Demo";
    OptionSetter collectorsEdition = new OptionSetter();
    collectorsEdition.m_option = CollectorsEditionOption;
    collectorsEdition.m_value = true;
    OptionSetter demo = new OptionSetter();
    demo.m_option = CEDemoOption;
    demo.m_value = true;
    build.m_setters = new OptionSetter[] { collectorsEdition, demo };
    Host.SetField(options, "m_sets", new OptionSet[] { build });
    return options;
  }

  /// <summary>Each prefab is registered by its root Transform: Node loads the folders as Transforms.</summary>
  static void RegisterPrefab(string path, Func<GameObject> build)
  {
    Host.RegisterAsset(path, Host.MakePrefab(build).transform);
  }

  static void MakeAssets()
  {
    LocationVar = Var<StateString>("location");
    HOSeedVar = Var<StateInt>("HO seed");
    TrueVar = Var<StateBool>("true");
    SECompleteVar = Var<StateBool>("SE complete");
    CECompleteVar = Var<StateBool>("CE complete");
    CEChapterBegunVar = Var<StateBool>("CE chapter begun");
    ShowDialogVar = Var<StateBool>("show dialog");
    ChallengeVars = new StateBool[] { Var<StateBool>("room1 explored"), Var<StateBool>("chest open") };
    InventoryTabIdsVar = Var<StateInt>("inventory tab ids");
    GuidePageVar = Var<StateInt>("strategy guide page");
    VisitedStartVar = Var<StateBool>("visited " + StartScene);
    ItemList = ScriptableObject.CreateInstance<InventoryItemList>();
    ItemList.m_inventoryItems = new InventoryItem[0];
    TabList = ScriptableObject.CreateInstance<InventoryItemTabList>();
    TabList.m_inventoryItemTabs = new InventoryItemTabInfo[0];

    CollectorsEditionOption = ScriptableObject.CreateInstance<OptionBool>();
    CollectorsEditionOption.name = "Collector's Edition";
    CEDemoOption = ScriptableObject.CreateInstance<OptionBool>();
    CEDemoOption.name = "CE Demo";

    TitleMusic = new AudioClip("Title Music", 120f);
    IntroMusic = new AudioClip("Intro Music", 120f);
    IntroAmbience = new AudioClip("Intro Ambience", 60f);
    AdjustVolumeNoise = new AudioClip("Adjust Volume", 0.3f);
    TransitionSound = new AudioClip("Transition", 0.5f);
    SoundtrackTrack = new AudioClip("Main Theme", 180f);

    Skin = ScriptableObject.CreateInstance<GUISkin>();
    Skin.name = "SystemGUISkin";
    List<GUIStyle> styles = new List<GUIStyle>();
    foreach (string style in new string[] { "BusinessLabel", "BusinessLabel2", "MenuHeader", "ToggleButton", "DeleteButton",
      "UnlockNowButton", "UnlockNowButton2", "StratGuideUpsellButton", "InGame_Text_32", "Window" })
    {
      styles.Add(new GUIStyle { name = style });
    }
    Skin.customStyles = styles.ToArray();
  }

  static T Var<T>(string name) where T : StateVariable
  {
    T v = ScriptableObject.CreateInstance<T>();
    v.name = name;
    return v;
  }

  static StateVariable[] AllVars()
  {
    List<StateVariable> vars = new List<StateVariable> { LocationVar, HOSeedVar, TrueVar, SECompleteVar, CECompleteVar, CEChapterBegunVar, ShowDialogVar,
      InventoryTabIdsVar, GuidePageVar, VisitedStartVar };
    vars.AddRange(ChallengeVars);
    return vars.ToArray();
  }

  // Scenes --------------------------------------------------------------------

  static void BuildBootScene()
  {
    MakeNode(false, false);
    GameObject localization = new GameObject("Localization");
    Host.SetField(localization.AddComponent<LocalText>(), "m_nextScene", TitleScene);
  }

  static void BuildTitleScene()
  {
    Node node = MakeNode(false, false);
    node.m_BGM = TitleMusic;

    GameObject launcher = new GameObject("TitleScreenLauncher");
    TitleScreenLauncher title = launcher.AddComponent<TitleScreenLauncher>();
    Host.SetField(title, "m_delayBeforeMenuAppears", MenuDelay);
    Host.SetField(title, "m_isInMainMenu", true);
    title.m_copyrightRect = new Rect(0f, 760f, 1280f, 40f);

    GameObject init = new GameObject("StaticInit");
    init.AddComponent<StaticInit>().m_challengeGraph = Resources.Load("ChallengeGraph") as TextAsset;

    BuildBuyGuideButton();
    MakeCamera();
  }

  /// <summary>
  /// The main menu's buy-guide button (it opens the first line of StreamingAssets/BuyStratGuideURL.txt): its
  /// placeholder sprite, its glow and its collider, at z -1010, in front of SystemGUI's input blocker.
  /// </summary>
  static void BuildBuyGuideButton()
  {
    GameObject go = new GameObject("Buy Strategy Guide");
    go.transform.position = new Vector3(-500f, -250f, -1010f);
    go.AddComponent<BoxCollider>().size = new Vector3(200f, 100f, 1f);
    go.AddComponent<Sprite>().m_spriteUV = UV("Buy Strategy Guide");
    Host.SetField(go.AddComponent<HoverGlow>(), "m_renderer", new Renderer[0]);
    go.AddComponent<BuyStratGuideButton>().m_hoverGlow = go.GetComponent<HoverGlow>();
  }

  static void BuildStartScene()
  {
    Node node = MakeLevelNode();
    node.m_BGM = IntroMusic;
    node.m_ambient = IntroAmbience;
    MakeCamera();
  }

  static void BuildExtrasScene()
  {
    MakeNode(false, false);
    GameObject controller = new GameObject("ExtrasController");
    Host.SetField(controller.AddComponent<ExtrasController>(), "m_delayBeforeMenuAppears", MenuDelay);
    MakeCamera();
  }

  /// <summary>The credits roll (Credits reads its entries from Credits.m_credits) and the way back to the title.</summary>
  static void BuildCreditsScene()
  {
    MakeNode(false, false);
    Credits credits = new GameObject("Credits").AddComponent<Credits>();
    credits.m_exitToLevel = TitleScene;
    credits.m_fadeTime = 0.5f;
    credits.m_baseDelay = 1.5f;
    credits.m_perNameDelay = 0.5f;
    credits.m_skin = Skin;
    credits.m_headingStyle = "MenuHeader";
    credits.m_nameStyle = "BusinessLabel";
    credits.m_returnButton = new Rect(1000f, 740f, 260f, 40f);
    MakeCamera();
  }

  /// <summary>A scene whose content the publisher SDK owns (paywall, upsell): its Node and camera only.</summary>
  static void BuildPlaceholderScene()
  {
    MakeNode(false, false);
    MakeCamera();
  }

  /// <summary>A scene's Node; menu scenes do title init only, show no game GUI and are not saved as a location.</summary>
  public static Node MakeNode(bool sceneHasGUI, bool saveOnArrival)
  {
    Node node = new GameObject("Node").AddComponent<Node>();
    node.m_titleInitOnly = true;
    node.m_sceneHasGUI = sceneHasGUI;
    node.m_saveOnArrival = saveOnArrival;
    return node;
  }

  /// <summary>A game level's Node: game init on the first one, the game GUI shown, the location saved on arrival.</summary>
  public static Node MakeLevelNode()
  {
    Node node = MakeNode(true, true);
    node.m_titleInitOnly = false;
    return node;
  }

  /// <summary>
  /// The orthographic main camera: one unit per normal-screen pixel, the origin in the middle, in front of
  /// everything the game places (interact tip icons stand at z -2950).
  /// </summary>
  public static void MakeCamera()
  {
    GameObject go = new GameObject("Main Camera");
    go.tag = "MainCamera";
    go.transform.position = new Vector3(0f, 0f, -5000f);
    Camera camera = go.AddComponent<Camera>();
    camera.orthographicSize = Screenx.NormalScreen.height / 2.0f;
    camera.farClipPlane = 10000f;
    go.AddComponent<AudioListener>();
  }

  // Engine title-init prefabs -------------------------------------------------------

  static GameObject Persistent(string name, params Type[] components)
  {
    GameObject go = new GameObject(name);
    go.AddComponent<DontDestroyOnLoad>();
    foreach (Type component in components) go.AddComponent(component);
    return go;
  }

  /// <summary>A child at its parent's place.</summary>
  static GameObject Child(GameObject parent, string name)
  {
    GameObject go = new GameObject(name);
    go.transform.parent = parent.transform;
    go.transform.localPosition = Vector3.zero;
    return go;
  }

  static GameObject BuildStateManager()
  {
    GameObject go = Persistent("StateManager");
    StateManager state = go.AddComponent<StateManager>();
    state.m_allVars = AllVars();
    state.m_profileLocationVar = LocationVar;
    state.m_profileHOSeedVar = HOSeedVar;
    state.m_trueVar = TrueVar;
    return go;
  }

  static GameObject BuildAudioManager()
  {
    GameObject go = Persistent("AudioManager");
    AudioManager audio = go.AddComponent<AudioManager>();
    audio.m_BGMAudioSource = Source(go, "BGM", true);
    audio.m_AmbAudioSource = Source(go, "Ambience", true);
    audio.m_voiceAudioSource = Source(go, "Voice", false);
    return go;
  }

  static AudioSource Source(GameObject parent, string name, bool loop)
  {
    AudioSource source = Child(parent, name).AddComponent<AudioSource>();
    source.loop = loop;
    return source;
  }

  static GameObject BuildDifficultyManager()
  {
    GameObject go = Persistent("DifficultyManager");
    DifficultyManager difficulty = go.AddComponent<DifficultyManager>();
    difficulty.m_glintMin = 5f;
    difficulty.m_glintMax = 60f;
    difficulty.m_glintDefault = 15f;
    difficulty.m_glintAdvanced = 30f;
    difficulty.m_hintMin = 10f;
    difficulty.m_hintMax = 120f;
    difficulty.m_hintDefault = 60f;
    difficulty.m_hintAdvanced = 120f;
    difficulty.m_minigameMin = 30f;
    difficulty.m_minigameMax = 300f;
    difficulty.m_minigameDefault = 120f;
    difficulty.m_minigameAdvanced = 240f;
    difficulty.m_textCluesDefault = true;
    difficulty.m_textCluesAdvanced = false;
    difficulty.m_customCursorDefault = true;
    difficulty.m_customCursorAdvanced = true;
    difficulty.m_tutorialsEnabledDefault = true;
    difficulty.m_tutorialsEnabledAdvanced = false;
    difficulty.m_altSubtitles = new SubtitledAudio[0];
    return go;
  }

  static GameObject BuildCursorController()
  {
    GameObject go = Persistent("CursorController");
    CursorController cursor = go.AddComponent<CursorController>();
    HardCursor hard = new HardCursor();
    hard.m_name = "Default";
    hard.m_filename = "Default";
    SoftCursor soft = new SoftCursor();
    soft.m_name = "Default";
    soft.m_graphic = new Texture2D(32, 32);
    soft.m_dimensions = new Vector2(32f, 32f);
    cursor.m_hardCursors = new HardCursor[] { hard };
    cursor.m_softCursors = new SoftCursor[] { soft };
    return go;
  }

  static GameObject BuildFullscreenFader()
  {
    GameObject go = Persistent("FullscreenFader", typeof(MeshFilter), typeof(FullscreenFader));
    go.transform.position = new Vector3(0f, 0f, -4000f);
    go.transform.localScale = new Vector3(Screenx.NormalScreen.width, Screenx.NormalScreen.height, 1f);
    return go;
  }

  static GameObject BuildTransitionSounds()
  {
    GameObject go = Persistent("TransitionSounds");
    TransitionSoundGroup group = new TransitionSoundGroup();
    group.m_sfx = new AudioClip[] { TransitionSound };
    go.AddComponent<TransitionSounds>().m_soundGroups = new TransitionSoundGroup[] { group };
    return go;
  }

  /// <summary>
  /// The popup: a full-screen collider (clicked to dismiss; the display moves itself between layers 0 and 2),
  /// the backdrop sprite, the continue text and the text + image shown over it.
  /// </summary>
  static GameObject BuildPopupMessageDisplay()
  {
    GameObject go = Persistent("PopupMessageDisplay");
    go.transform.position = new Vector3(0f, 0f, -900f);
    BoxCollider blocker = go.AddComponent<BoxCollider>();
    blocker.size = new Vector3(Screenx.NormalScreen.width, Screenx.NormalScreen.height, 1f);
    PopupMessageDisplay popup = go.AddComponent<PopupMessageDisplay>();

    popup.m_backdropSprite = Child(go, "Backdrop").AddComponent<Sprite>();

    GameObject continueText = Child(go, "Continue");
    continueText.AddComponent<MeshRenderer>();
    popup.m_continueText = continueText.AddComponent<TextMesh>();
    continueText.transform.localPosition = new Vector3(0f, -200f, 0f);

    OnGUITextImage text = go.AddComponent<OnGUITextImage>();
    text.m_rect = new Rect(340f, 200f, 600f, 400f);
    text.m_skin = Skin;
    text.m_styleInSkin = "InGame_Text_32";
    popup.text = text;

    popup.m_emitters = new ParticleEmitter[0];
    return go;
  }

  static GameObject BuildErrorDisplay()
  {
    GameObject go = Persistent("ErrorDisplay");
    ErrorDisplay errors = go.AddComponent<ErrorDisplay>();
    Host.SetField(errors, "m_boxRect", new Rect(340f, 250f, 600f, 300f));
    Host.SetField(errors, "m_messageRect", new Rect(360f, 270f, 560f, 200f));
    Host.SetField(errors, "m_buttonRect", new Rect(590f, 480f, 100f, 50f));
    Host.SetField(errors, "m_backStyle", "Window");
    Host.SetField(errors, "m_errorStyle", "BusinessLabel");
    Host.SetField(errors, "m_skin", Skin);
    return go;
  }

  // Platform title-init prefab ---------------------------------------------------------

  /// <summary>The publisher SDK's bridges (named as their native callbacks address them) and the focus watch.</summary>
  static GameObject BuildPlatform()
  {
    GameObject go = Persistent("Platform");
    go.AddComponent<FocusWatch>();
    Child(go, "GALDEVEX_Bridge").AddComponent<GALDEVEX_Bridge>();
    Child(go, "galdevex_lorvoza").AddComponent<galdevex_lorvoza>();
    Child(go, "GALDEVEXFuseboxx").AddComponent<GALDEVEXFuseboxx>();
    return go;
  }

  // Title-init prefab: SystemGUI with its modules and menu buttons ------------------------------

  static ScriptableRect Area(float x, float y, float width, float height)
  {
    ScriptableRect r = ScriptableObject.CreateInstance<ScriptableRect>();
    r.m_rect = new Rect(x, y, width, height);
    return r;
  }

  static T Module<T>(GameObject root, string name) where T : Component
  {
    return Child(root, name).AddComponent<T>();
  }

  static SystemGUIMenuSignup Signup(SystemGUIMenu menu, float drawOrder)
  {
    SystemGUIMenuSignup signup = new SystemGUIMenuSignup();
    signup.menu = menu;
    signup.drawOrder = drawOrder;
    return signup;
  }

  static T MenuButton<T>(GameObject root, string name, SystemGUIMenu menu, float drawOrder) where T : Component
  {
    T button = Child(root, name).AddComponent<T>();
    Host.SetField(button, "m_menu", Signup(menu, drawOrder));
    return button;
  }

  static GameObject BuildSystemGUI()
  {
    GameObject root = Persistent("SystemGUI");
    SystemGUI gui = root.AddComponent<SystemGUI>();
    gui.m_guiSkin = Skin;
    gui.m_guiTransitionDuration = GuiTransition;
    gui.m_titleSceneName = TitleScene;
    gui.m_adModes = new string[] { "main", "extras" };

    // World clicks hit this while a menu is open (SystemGUI switches it on and off): in front of the HUD.
    GameObject blocker = Child(root, "Input Blocker");
    blocker.transform.position = new Vector3(0f, 0f, -1000f);
    BoxCollider blockerCollider = blocker.AddComponent<BoxCollider>();
    blockerCollider.size = new Vector3(Screenx.NormalScreen.width, Screenx.NormalScreen.height, 1f);
    gui.m_inputBlocker = blockerCollider;

    // Menus.
    SystemGUIMenu main = Module<SystemGUIMenu>(root, "Main Menu");
    Host.SetField(main, "m_menuName", "main");
    Host.SetField(main, "m_area", Area(490f, 260f, 300f, 520f));

    SystemGUIMenu ingame = Module<SystemGUIFlexBoxMenu>(root, "In-Game Menu");
    Host.SetField(ingame, "m_menuName", "ingame");
    Host.SetField(ingame, "m_area", Area(490f, 200f, 300f, 400f));

    ExtrasMenu extras = Module<ExtrasMenu>(root, "Extras Menu");
    Host.SetField(extras, "m_menuName", "extras");
    Host.SetField(extras, "m_area", Area(40f, 200f, 300f, 560f));

    // Windows.
    SettingsMenu settings = Module<SettingsMenu>(root, "Settings");
    Host.SetField(settings, "m_width", 500f);
    Host.SetField(settings, "m_versionRect", Area(10f, 10f, 300f, 60f));
    Host.SetField(settings, "m_menus", new SystemGUIMenuSignup[] { Signup(main, 2f), Signup(ingame, 2f) });
    Host.SetField(settings, "m_voiceVolumeFeedback", new AudioClip[0]);
    Host.SetField(settings, "m_SFXVolumeFeedback", new AudioClip[0]);
    settings.m_adjustVolumeNoise = AdjustVolumeNoise;

    ProfileMenu profiles = Module<ProfileMenu>(root, "Profiles");
    Host.SetField(profiles, "m_profilesWidth", 400f);
    Host.SetField(profiles, "m_maxProfiles", 5);

    ProfileCreateWindow create = Module<ProfileCreateWindow>(root, "New Profile");
    Host.SetField(create, "m_newProfileWidth", 400f);
    Host.SetField(create, "m_maxNameLength", 11);

    Host.SetField(Module<ProfileDeleteWindow>(root, "Delete Profile"), "m_width", 400f);
    Host.SetField(Module<CorruptProfileWindow>(root, "Corrupt Profile"), "m_width", 400f);
    Host.SetField(Module<ConfirmNewGameWindow>(root, "Confirm New Game"), "m_width", 400f);
    Host.SetField(Module<ConfirmQuitWindow>(root, "Confirm Quit"), "m_width", 400f);
    Host.SetField(Module<AcknowledgeMessageWindow>(root, "Acknowledge Message"), "m_width", 400);
    Host.SetField(Module<ConfirmMessageWindow>(root, "Confirm Message"), "m_width", 400f);
    Host.SetField(Module<UnavailableContentWindow>(root, "Unavailable Content"), "m_width", 400f);
    Host.SetField(Module<NoWindowedMode>(root, "No Windowed Mode"), "m_width", 400f);

    WelcomeBox welcome = Module<WelcomeBox>(root, "Welcome");
    Host.SetField(welcome, "m_welcomeWindowStyle", "Window");
    Host.SetField(welcome, "m_area", Area(40f, 40f, 260f, 140f));

    GameObject pauseObject = Child(root, "Pause");
    pauseObject.AddComponent<MeshFilter>();
    pauseObject.AddComponent<MeshRenderer>();
    Pause pause = pauseObject.AddComponent<Pause>();
    Host.SetField(pause, "m_welcomeWindowStyle", "Window");
    Host.SetField(pause, "m_area", Area(0f, 0f, Screenx.NormalScreen.width, Screenx.NormalScreen.height));

    Host.SetField(Module<PurchaseButton>(root, "Purchase"), "m_activeModes", new string[] { "main", "ingame" });

    GameObject upsellObject = Child(root, "Strategy Guide Upsell");
    upsellObject.AddComponent<OptionControlled>();
    StratGuideUpsellButton upsell = upsellObject.AddComponent<StratGuideUpsellButton>();
    Host.SetField(upsell, "m_activeModes", new string[] { "main" });
    Host.SetField(upsell, "m_area", Area(1000f, 620f, 240f, 140f));
    Host.SetField(upsell, "m_externalURLFilename", "BuyStratGuideURL.txt");

    NewsletterButton newsletter = Module<NewsletterButton>(root, "Newsletter");
    Host.SetField(newsletter, "m_activeModes", new string[] { "main" });
    Host.SetField(newsletter, "m_area", Area(1000f, 40f, 240f, 80f));

    RatingTeaserButton rating = Module<RatingTeaserButton>(root, "Rating Teaser");
    Host.SetField(rating, "m_activeModes", new string[] { "main" });
    Host.SetField(rating, "m_area", Area(1000f, 140f, 240f, 80f));

    // Buttons signed up to the menus.
    PlayButton play = MenuButton<PlayButton>(root, "Play Button", main, 1f);
    Host.SetField(play, "m_startScene", StartScene);
    Host.SetField(play, "m_creditsScene", CreditsScene);
    Host.SetField(play, "m_profileLocationVar", LocationVar);
    Host.SetField(play, "m_SECompleteVar", SECompleteVar);

    GameObject extrasButtonObject = Child(root, "Extras Button");
    OptionControlled extrasOption = extrasButtonObject.AddComponent<OptionControlled>();
    extrasOption.m_checkers = new OptionChecker[] { new OptionChecker(CollectorsEditionOption) };
    ExtrasButton extrasButton = extrasButtonObject.AddComponent<ExtrasButton>();
    Host.SetField(extrasButton, "m_menu", Signup(main, 3f));
    Host.SetField(extrasButton, "m_extrasScene", ExtrasScene);

    Host.SetField(MenuButton<CreditsButton>(root, "Credits Button", main, 4f), "m_creditsScene", CreditsScene);
    MenuButton<SupportButton>(root, "Support Button", main, 5f);
    MenuButton<PrivacyPolicyButton>(root, "Privacy Policy Button", main, 6f);
    MenuButton<TermsOfUseButton>(root, "Terms Of Use Button", main, 7f);
    MenuButton<FreeGamesButton>(root, "Free Games Button", main, 8f);
    MenuButton<TellFriendButton>(root, "Tell A Friend Button", main, 9f);
    MenuButton<QuitButton>(root, "Quit Button", main, 10f);

    MenuButton<ResumeButton>(root, "Resume Button", ingame, 1f);
    MenuButton<ToTitleButton>(root, "To Title Button", ingame, 3f);

    MainMenuButton toMain = Child(root, "Main Menu Button").AddComponent<MainMenuButton>();
    Host.SetField(toMain, "m_extras", ExtrasSignupOf(extras, 100f));
    Host.SetField(toMain, "m_titleScene", TitleScene);

    ExtrasModule(root, extras, 1f, "Wallpapers", BuildWallpaperViewer(), null);
    ExtrasModule(root, extras, 2f, "Soundtrack", BuildMusicPlayer(), null);
    ExtrasModule(root, extras, 3f, "Movies", BuildMoviePlayer(), CECompleteVar);

    BonusChapterButton bonus = Child(root, "Bonus Chapter Button").AddComponent<BonusChapterButton>();
    Host.SetField(bonus, "m_extras", ExtrasSignupOf(extras, 4f));
    Host.SetField(bonus, "m_profileLocationVar", LocationVar);
    Host.SetField(bonus, "m_SECompleteVar", SECompleteVar);
    Host.SetField(bonus, "m_CECompleteVar", CECompleteVar);
    Host.SetField(bonus, "m_CEChapterBegunVar", CEChapterBegunVar);
    Host.SetField(bonus, "m_firstCEScene", FirstCEScene);
    Host.SetField(bonus, "m_lastCEScene", LastCEScene);

    Host.SetField(Child(root, "Extras Strategy Guide Button").AddComponent<ExtrasStrategyGuideButton>(), "m_extras", ExtrasSignupOf(extras, 5f));

    return root;
  }

  // Extras modules: buttons signed up to the extras menu, each opening its module prefab in the extras scene -----

  static ExtrasSignup ExtrasSignupOf(ExtrasMenu menu, float drawOrder)
  {
    ExtrasSignup signup = new ExtrasSignup();
    signup.menu = menu;
    signup.drawOrder = drawOrder;
    return signup;
  }

  static TaggedText Text(string text)
  {
    TaggedText t = ScriptableObject.CreateInstance<TaggedText>();
    t.text = text;
    return t;
  }

  /// <summary>An extras button opening its module prefab in the extras scene (locked by the var when given).</summary>
  static void ExtrasModule(GameObject root, ExtrasMenu menu, float drawOrder, string label, GameObject prefab, StateBool unlock)
  {
    ExtrasModuleButton button = Child(root, label + " Button").AddComponent<ExtrasModuleButton>();
    Host.SetField(button, "m_buttonText", Text(label));
    Host.SetField(button, "m_extras", ExtrasSignupOf(menu, drawOrder));
    Host.SetField(button, "m_modulePrefab", prefab);
    Host.SetField(button, "m_CECompletedVar", unlock);
  }

  /// <summary>
  /// The wallpapers of StreamingAssets/Wallpapers on a quad, the "i / N" counter, Set/Save, and Back/Next
  /// (colliders at local z -1010: in front of SystemGUI's input blocker at z -1000, which is up while the extras menu shows).
  /// </summary>
  static GameObject BuildWallpaperViewer()
  {
    return Host.MakePrefab(() =>
    {
      GameObject root = new GameObject("Wallpaper Viewer");
      root.AddComponent<MeshFilter>();
      ExtrasWallpaperViewer viewer = root.AddComponent<ExtrasWallpaperViewer>();
      Host.SetField(viewer, "m_renderer", root.AddComponent<MeshRenderer>());
      Host.SetField(viewer, "m_folderName", "Wallpapers");
      Host.SetField(viewer, "m_guiSkin", Skin);
      Host.SetField(viewer, "m_numImagesRect", Area(600f, 700f, 100f, 30f));
      Host.SetField(viewer, "m_setWallpaperButtonRect", Area(500f, 740f, 300f, 40f));
      Host.SetField(viewer, "m_isCEDemo", CEDemoOption);
      foreach (ExtrasNavButton.NavType type in new ExtrasNavButton.NavType[] { ExtrasNavButton.NavType.Back, ExtrasNavButton.NavType.Next })
      {
        GameObject nav = Child(root, type.ToString());
        nav.transform.localPosition = new Vector3(type == ExtrasNavButton.NavType.Back ? -450f : 450f, -300f, -1010f);
        nav.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
        ExtrasNavButton button = nav.AddComponent<ExtrasNavButton>();
        button.m_navType = type;
        Host.SetField(button, "m_target", root);
      }
      return root;
    });
  }

  static GameObject BuildMusicPlayer()
  {
    return Host.MakePrefab(() =>
    {
      GameObject root = new GameObject("Music Player");
      ExtrasMusicPlayer player = root.AddComponent<ExtrasMusicPlayer>();
      ExtrasMusicPlayerEntry entry = new ExtrasMusicPlayerEntry();
      entry.m_songTitle = Text("Main Theme");
      entry.m_songToPlay = SoundtrackTrack;
      Host.SetField(player, "m_playerEntries", new ExtrasMusicPlayerEntry[] { entry });
      Host.SetField(player, "m_guiSkin", Skin);
      Host.SetField(player, "m_musicPlayerRect", Area(400f, 200f, 480f, 300f));
      Host.SetField(player, "m_isCEDemo", CEDemoOption);
      Host.SetField(player, "m_folderName", "Music");
      return root;
    });
  }

  /// <summary>One movie: its thumbnail and the action queue that plays it (a one-second wait stands in for the film).</summary>
  static GameObject BuildMoviePlayer()
  {
    return Host.MakePrefab(() =>
    {
      GameObject root = new GameObject("Movie Player");
      root.AddComponent<MeshFilter>();
      MeshRenderer screen = root.AddComponent<MeshRenderer>();
      GameObject film = Child(root, "Opening Movie");
      WaitForSecondsAction play = film.AddComponent<WaitForSecondsAction>();
      play.m_seconds = 1f;
      ActionQueue queue = film.AddComponent<ActionQueue>();
      queue.m_actions.Add(play);
      Texture2D thumbnail = new Texture2D(16, 10);
      thumbnail.name = "Opening Movie";
      ExtrasMoviePlayerEntry entry = new ExtrasMoviePlayerEntry();
      entry.m_texture = thumbnail;
      entry.m_actionQueue = queue;
      ExtrasMoviePlayer player = root.AddComponent<ExtrasMoviePlayer>();
      Host.SetField(player, "m_entries", new ExtrasMoviePlayerEntry[] { entry });
      Host.SetField(player, "m_renderer", screen);
      Host.SetField(player, "m_guiSkin", Skin);
      Host.SetField(player, "m_numMoviesLabelRect", Area(600f, 700f, 100f, 30f));
      Host.SetField(player, "m_playMovieButtonRect", Area(540f, 740f, 200f, 40f));
      player.m_CEComplete = CECompleteVar;
      return root;
    });
  }

  // Game-init prefab: the subtitles (the others are in GameSetup.GameInit.cs) ------------------------------------

  /// <summary>Subtitles with the caption overlay they draw through (HintOverlay: its text and its two poses).</summary>
  static GameObject BuildSubtitles()
  {
    GameObject go = Persistent("Subtitles");
    Subtitles subtitles = go.AddComponent<Subtitles>();
    subtitles.ShowDialog = ShowDialogVar;
    subtitles.m_characters = new SubtitleCharacter[0];
    subtitles.guiskin = Skin;
    subtitles.m_subtitleTransitionTime = 0.25f;
    subtitles.m_subtitleTextRect = new Rect(140f, 680f, 1000f, 100f);
    subtitles.CharacterSprites = new List<GameObject>();

    GameObject overlayObject = Child(go, "Subtitle Overlay");
    Animation poses = overlayObject.AddComponent<Animation>();
    poses.AddClip(new AnimationClip("Subtitle Down", 1f), "Subtitle Down");
    poses.AddClip(new AnimationClip("Subtitle Up", 1f), "Subtitle Up");
    HintOverlay overlay = overlayObject.AddComponent<HintOverlay>();
    GameObject text = Child(overlayObject, "Subtitle Text");
    text.AddComponent<MeshRenderer>();
    overlay.HintText = text.AddComponent<TextMesh>();
    subtitles.m_subtitleBacking = overlayObject;
    return go;
  }
}
