// Part of the start (GameSetup): the Resources/GameInitPrefabs that Node instantiates in the first game level
// and keeps across scenes - the in-game HUD (inventory bar, item presentation, hover names and interact tips,
// back, skip, map, hints, task display and room badge, character dialog, journal, collectables) - and the
// strategy guide among the title-init prefabs, reached from the extras and from the HUD. Objects and field
// values only, with blank placeholder art, as the prefabs would hold them; the game's own classes do the rest.
// World units are normal-screen pixels with the origin in the middle (x -640..640, y -400..400); the HUD's
// colliders sit in front of the level (z -5 and nearer), the map, the journal, the dialog and the guide in
// front of the HUD, all behind the popup (z -900) and SystemGUI's input blocker (z -1000).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;

public static partial class GameSetup
{
  /// <summary>Every GameInitPrefab and the strategy guide: kept across scenes, created once per process.</summary>
  static void RegisterGameInitPrefabs()
  {
    RegisterPrefab("GameInitPrefabs/Inventory", BuildInventory);
    RegisterPrefab("GameInitPrefabs/ItemPresentation", BuildItemPresentation);
    RegisterPrefab("GameInitPrefabs/InteractTipManager", BuildInteractTipManager);
    RegisterPrefab("GameInitPrefabs/HUD", BuildHud);
    RegisterPrefab("GameInitPrefabs/Hints", BuildHints);
    RegisterPrefab("GameInitPrefabs/Map", BuildMap);
    RegisterPrefab("GameInitPrefabs/CharacterDialog", BuildCharacterDialog);
    RegisterPrefab("GameInitPrefabs/Journal", BuildJournal);
    RegisterPrefab("GameInitPrefabs/Collectables", BuildCollectables);
    RegisterPrefab("GameInitPrefabs/Subtitles", BuildSubtitles);
    RegisterPrefab("TitleInitPrefabs/StrategyGuide", BuildStrategyGuide);
  }

  // Placeholder art and small parts ---------------------------------------------------------

  /// <summary>A blank sprite image of its own atlas (placeholder art, also for the tests' level content).</summary>
  public static SpriteUV UV(string name)
  {
    SpriteUV uv = ScriptableObject.CreateInstance<SpriteUV>();
    uv.name = name;
    uv.atlas = ScriptableObject.CreateInstance<Atlas>();
    uv.atlas.texture = new Texture2D(64, 64);
    uv.uvs = new Rect(0f, 0f, 1f, 1f);
    uv.size = new Vector2(64f, 64f);
    return uv;
  }

  static GameObject Child(GameObject parent, string name, Vector3 localPosition)
  {
    GameObject go = Child(parent, name);
    go.transform.localPosition = localPosition;
    return go;
  }

  /// <summary>A clickable child: a box collider of that size around its place.</summary>
  static GameObject Hotspot(GameObject parent, string name, Vector3 localPosition, float width, float height)
  {
    GameObject go = Child(parent, name, localPosition);
    go.AddComponent<BoxCollider>().size = new Vector3(width, height, 1f);
    return go;
  }

  /// <summary>A button of the game GUI (hidden and not clickable while the GUI is off) with its renderer.</summary>
  static GameObject GuiButton(GameObject parent, string name, Vector3 localPosition)
  {
    GameObject go = Hotspot(parent, name, localPosition, 80f, 80f);
    go.AddComponent<MeshRenderer>();
    go.AddComponent<Button3D>();
    return go;
  }

  static Sprite SpriteChild(GameObject parent, string name)
  {
    return Child(parent, name).AddComponent<Sprite>();
  }

  static PixelCorrectSpriteText TextChild(GameObject parent, string name)
  {
    return Child(parent, name).AddComponent<PixelCorrectSpriteText>();
  }

  /// <summary>A 3D label showing a translated text.</summary>
  static Local3dText Label(GameObject parent, TaggedText text)
  {
    GameObject go = Child(parent, "Label");
    go.AddComponent<MeshRenderer>();
    Local3dText label = go.AddComponent<Local3dText>();
    label.m_textMesh = go.GetComponent<TextMesh>();
    label.m_text = text;
    return label;
  }

  static Animation Clips(GameObject go, params string[] clips)
  {
    Animation animation = go.AddComponent<Animation>();
    animation.playAutomatically = false;
    foreach (string clip in clips) animation.AddClip(new AnimationClip(clip, 0.25f), clip);
    animation.clip = animation.GetClip(clips[0]);
    return animation;
  }

  static SpriteAnimation Animated(GameObject parent, string name)
  {
    SpriteAnimation animation = SpriteChild(parent, name).gameObject.AddComponent<SpriteAnimation>();
    animation.m_secondsPerFrame = 0.05f;
    animation.m_sequence = ScriptableObject.CreateInstance<SpriteSequence>();
    animation.m_sequence.name = name;
    animation.m_sequence.sprites = new SpriteUV[] { UV(name + " 1"), UV(name + " 2") };
    animation.m_sequence.offsets = new Vector2[2];
    return animation;
  }

  // Inventory -----------------------------------------------------------------------------

  /// <summary>
  /// The bar at the bottom: the tab manager (its place is the row of task tabs) with the game's item and tab
  /// lists, three slots below the tabs (each also the slot of the collection mode), the scroll arrows, the held
  /// item that follows the cursor, the item display and tab prefabs, the two mode buttons (inventory,
  /// collection) and the tooltip.
  /// </summary>
  static GameObject BuildInventory()
  {
    GameObject go = Persistent("Inventory");
    go.transform.position = new Vector3(0f, -270f, -3f);
    InventoryItemTabManager bar = go.AddComponent<InventoryItemTabManager>();
    bar.m_inventoryTabManagerIdStateVar = InventoryTabIdsVar;
    bar.m_SEComplete = SECompleteVar;
    bar.m_SEYPos = bar.m_CEYPos = -270f;
    bar.m_itemList = ItemList;
    bar.m_tabList = TabList;
    bar.m_cancelItemSound = new AudioClip("Cancel Item", 0.2f);
    bar.m_inventoryItemSlots = new GameObject[3];
    bar.m_itemCollectionSlots = new GameObject[3];
    for (int i = 0; i < 3; i++)
    {
      GameObject slot = Hotspot(go, "Slot " + i, new Vector3(-100f + 100f * i, -70f, 0f), 100f, 100f);
      slot.AddComponent<InventoryButton>().m_slotNumber = i;
      bar.m_inventoryItemSlots[i] = slot;
      GameObject collectionSlot = Hotspot(go, "Collection Slot " + i, new Vector3(-100f + 100f * i, -70f, 0f), 100f, 100f);
      collectionSlot.AddComponent<InventoryItemCollectionButton>().m_slotNumber = i;
      bar.m_itemCollectionSlots[i] = collectionSlot;
    }
    bar.m_inventoryBackground = Child(go, "Background", new Vector3(0f, -70f, 1f));
    bar.m_inventoryBackground.AddComponent<MeshRenderer>();
    bar.m_inventoryScrollLeft = ScrollArrow(go, -200f, -1);
    bar.m_inventoryScrollRight = ScrollArrow(go, 200f, 1);
    GameObject held = Child(go, "Held Item", new Vector3(0f, -70f, -60f));
    held.AddComponent<Sprite>();
    bar.m_inventoryItemCursorFollower = held.AddComponent<CursorFollower>();
    bar.m_itemAnimationParticle = Host.MakePrefab(() => new GameObject("Item Sparkles", typeof(ParticleEmitter)));
    bar.m_itemDisplayPrefab = Host.MakePrefab(BuildItemDisplay).GetComponent<InventoryDisplayItem>();
    bar.m_itemTabDisplayPrefab = Host.MakePrefab(BuildItemTab).GetComponent<InventoryItemTab>();

    foreach (InventoryItemTabManager.MANAGER_MODE mode in new[] { InventoryItemTabManager.MANAGER_MODE.Inventory, InventoryItemTabManager.MANAGER_MODE.Collection })
    {
      bool inventory = mode == InventoryItemTabManager.MANAGER_MODE.Inventory;
      GameObject button = Hotspot(go, mode + " Button", new Vector3(-300f, inventory ? -45f : -95f, -2f), 80f, 50f);
      InventorySelectButton select = button.AddComponent<InventorySelectButton>();
      select.m_mode = mode;
      GameObject glow = Child(button, "Glow");
      glow.AddComponent<MeshRenderer>();
      GameObject text = Child(button, "Text");
      text.AddComponent<MeshRenderer>();
      Host.SetField(select, "m_renderer", new Renderer[] { glow.renderer });
      Host.SetField(select, "m_textRenderer", new Renderer[] { text.renderer });
    }

    GameObject tooltip = Child(go, "Tooltip", new Vector3(0f, 80f, -10f));
    InventoryTab tab = tooltip.AddComponent<InventoryTab>();
    tab.m_tooltipBacking = SpriteChild(tooltip, "Backing");
    tab.m_tooltipTextMesh = TextChild(tooltip, "Text");
    tab.m_tooltipFadeInTime = 0.2f;
    tab.m_tooltipFadeOutTime = 0.2f;
    tab.m_touchScreenTooltipActiveTime = 2f;

    bar.m_collectionAQLocked = Answer(go, "Locked", "You can't look for this yet.");
    bar.m_collectionAQFound = Answer(go, "Found", "You have found this already.");
    bar.m_collectionAQElsewhere = Answer(go, "Elsewhere", "This is found somewhere else.");
    bar.m_collectionAQAvailable = Answer(go, "Available", "This can be found here.");
    return go;
  }

  /// <summary>The bar's answer to a click on a collection item: a queue showing one line in the popup (placeholder text).</summary>
  static ActionQueue Answer(GameObject bar, string name, string line)
  {
    GameObject go = Child(bar, name + " Answer");
    PopupMessage message = ScriptableObject.CreateInstance<PopupMessage>();
    message.key = line;
    ShowPopupMessageAction show = go.AddComponent<ShowPopupMessageAction>();
    show.m_popupMessage = message;
    ActionQueue queue = go.AddComponent<ActionQueue>();
    queue.m_actions.Add(show);
    return queue;
  }

  static InventoryScrollButton ScrollArrow(GameObject bar, float x, int adjustment)
  {
    GameObject go = Hotspot(bar, adjustment < 0 ? "Scroll Left" : "Scroll Right", new Vector3(x, -70f, 0f), 100f, 100f);
    InventoryScrollButton arrow = go.AddComponent<InventoryScrollButton>();
    arrow.m_adjustment = adjustment;
    arrow.m_sprite = go.AddComponent<Sprite>();
    arrow.m_regularUV = UV("Arrow");
    arrow.m_hoverUV = UV("Arrow Lit");
    return arrow;
  }

  /// <summary>One item in a slot: its icon, the count (digits, separator, of-total), the found check and the lock.</summary>
  static GameObject BuildItemDisplay()
  {
    GameObject root = new GameObject("Item Display");
    InventoryDisplayItem display = root.AddComponent<InventoryDisplayItem>();
    display.m_icon = SpriteChild(root, "Icon");
    display.m_numeratorSprite = SpriteChild(root, "Count");
    display.m_denominatorSprite = SpriteChild(root, "Of");
    display.m_separatorSprite = SpriteChild(root, "Slash");
    display.m_numeratorAlonePos = display.m_numeratorWithDenomPos = Child(root, "Count Place").transform;
    display.m_checkmark = Animated(root, "Checkmark");
    display.m_lock = Animated(root, "Lock");
    display.m_quantitySpriteUVs = new SpriteUV[10];
    for (int i = 0; i < 10; i++) display.m_quantitySpriteUVs[i] = UV("Digit " + i);
    return root;
  }

  /// <summary>A task tab over the bar: its left, middle and right pieces in three looks, the label and the shimmer.</summary>
  static GameObject BuildItemTab()
  {
    GameObject root = new GameObject("Item Tab");
    root.AddComponent<BoxCollider>().size = new Vector3(100f, 40f, 1f);
    InventoryItemTab tab = root.AddComponent<InventoryItemTab>();
    foreach (string piece in new[] { "m_left", "m_mid", "m_right", "m_inactiveLeft", "m_inactiveMid", "m_inactiveRight", "m_hoverLeft", "m_hoverMid", "m_hoverRight" })
    {
      GameObject part = Child(root, piece);
      part.AddComponent<MeshRenderer>();
      Host.SetField(tab, piece, part);
    }
    Host.SetField(tab, "m_renderer", root.GetComponentsInChildren<Renderer>());
    GameObject label = Child(root, "Label");
    label.AddComponent<MeshFilter>();
    tab.m_tabTextMesh = label.AddComponent<PixelCorrectSpriteText>();
    Host.SetField(tab, "m_shimmer", SpriteChild(root, "Shimmer").gameObject);
    return root;
  }

  /// <summary>The window presenting a received item: backing, star burst, the item, its name and the take-it text.</summary>
  static GameObject BuildItemPresentation()
  {
    GameObject go = Persistent("Item Presentation");
    go.transform.position = new Vector3(0f, 0f, -400f);
    ItemPresentation presentation = go.AddComponent<ItemPresentation>();
    presentation.m_window = Child(go, "Window");
    presentation.m_window.AddComponent<MeshRenderer>();
    presentation.m_itemStarBurst = SpriteChild(go, "Star Burst").gameObject;
    presentation.m_activeItem = SpriteChild(go, "Item");
    presentation.m_activeItem.gameObject.AddComponent<SpriteAnimation>();
    presentation.m_itemName = TextChild(go, "Name");
    presentation.m_altText = TextChild(go, "Alt Text");
    presentation.m_defaultAltText = Text("Click to take it");
    return go;
  }

  // Hover names, tips and the HUD buttons -----------------------------------------------------

  /// <summary>The icon prefab of each InteractionType, in the enum's order: a holder with the fading icon.</summary>
  static GameObject BuildInteractTipManager()
  {
    GameObject go = new GameObject("Interact Tips");
    InteractTipManager tips = go.AddComponent<InteractTipManager>();
    InteractionType[] types = (InteractionType[])Enum.GetValues(typeof(InteractionType));
    tips.m_interactIconPrefabs = Array.ConvertAll(types, type => Host.MakePrefab(() =>
    {
      GameObject holder = new GameObject(type + " Icon");
      GameObject icon = Child(holder, "Icon");
      icon.AddComponent<MeshRenderer>();
      icon.AddComponent<InteractIcon>();
      return holder;
    }));
    return go;
  }

  /// <summary>
  /// The HUD: the hovered node's name, the back, skip, map, journal and strategy guide buttons, the hint button
  /// and the puzzle help button beside it, the task display and the room-complete badge.
  /// </summary>
  static GameObject BuildHud()
  {
    GameObject go = Persistent("HUD");

    GameObject hoverName = Child(go, "Hover Scene Name", new Vector3(0f, 0f, -10f));
    HoverSceneName hover = hoverName.AddComponent<HoverSceneName>();
    hover.m_holderSprite = SpriteChild(hoverName, "Holder");
    hover.m_spriteText = TextChild(hoverName, "Text");
    hover.m_hoverOffset = new Vector3(0f, 40f, 0f);

    GameObject back = Hotspot(go, "Back Button", new Vector3(-460f, -330f, -5f), 80f, 80f);
    back.AddComponent<MeshRenderer>();
    BackButton backButton = back.AddComponent<BackButton>();
    backButton.m_backText = Text("Back");
    backButton.m_closeZoomupText = Text("Close");
    backButton.m_label = Label(back, backButton.m_backText);

    GameObject skip = Hotspot(go, "Skip Button", new Vector3(460f, 220f, -5f), 80f, 80f);
    skip.AddComponent<Sprite>().m_spriteUV = UV("Skip");
    skip.AddComponent<SkipButton>().m_fadeTime = 0.25f;

    GuiButton(go, "Map Button", new Vector3(460f, -330f, -5f)).AddComponent<MapButton>();

    GameObject journal = GuiButton(go, "Journal Button", new Vector3(360f, -330f, -5f));
    Clips(journal, "Journal Entry");
    BookButton bookButton = journal.AddComponent<BookButton>();
    bookButton.m_journalItemAdded = new AudioClip("Journal Entry", 0.5f);
    bookButton.m_attractRate = 1000f;

    GuiButton(go, "Strategy Guide Button", new Vector3(-460f, 330f, -5f)).AddComponent<StrategyGuideButton>().m_buttonType = StrategyGuideButtonType.Open;

    GameObject hint = Hotspot(go, "Hint Button", new Vector3(460f, 330f, -5f), 80f, 80f);
    SimpleHintButton hintButton = hint.AddComponent<SimpleHintButton>();
    Host.SetField(hintButton, "m_hintText", Text("Hint"));
    Host.SetField(hintButton, "m_skipText", Text("Skip"));
    Host.SetField(hintButton, "m_skipChargingText", Text("Charging"));
    Host.SetField(hintButton, "m_fullTextColor", Color.white);
    Host.SetField(hintButton, "m_notFullTextColor", new Color(0.5f, 0.5f, 0.5f, 1f));
    Host.SetField(hintButton, "m_label", Label(hint, null));
    Host.SetField(hintButton, "m_readySFX", new AudioClip("Hint Ready", 0.5f));
    Host.SetField(hintButton, "m_emitter", new ParticleEmitter[0]);

    GameObject help = Hotspot(go, "Puzzle Help Button", new Vector3(360f, 330f, -5f), 80f, 80f);
    help.AddComponent<MeshRenderer>();
    help.AddComponent<PuzzleHelp>();

    GameObject task = Child(go, "Task Display", new Vector3(0f, 360f, -5f));
    task.AddComponent<MeshRenderer>();
    TaskDisplay taskDisplay = task.AddComponent<TaskDisplay>();
    taskDisplay.m_text = task.AddComponent<TextMesh>();
    taskDisplay.m_fadeTime = 0.25f;

    GameObject badge = Child(go, "Room Complete Badge", new Vector3(-360f, 330f, -5f));
    badge.AddComponent<MeshRenderer>();
    Clips(badge, "Badge In");
    badge.AddComponent<NodeCompleteBadge>();
    return go;
  }

  // Hints and the map -------------------------------------------------------------------------------

  /// <summary>The hint controller and display with the target, effect and glint prefabs; effects start at the hint button.</summary>
  static GameObject BuildHints()
  {
    GameObject go = Persistent("Hints");
    go.AddComponent<HintController>().m_hintSounds = new AudioClip[] { new AudioClip("Hint", 0.5f) };
    HintDisplay display = go.AddComponent<HintDisplay>();
    display.m_hintEffectSpawnPopsition = Child(go, "Hint Effect Start", new Vector3(460f, 330f, -2490f)).transform;
    display.m_hintTarget = Host.MakePrefab(() =>
    {
      GameObject target = new GameObject("Hint Target");
      Clips(target, "Hint Target");
      HintTarget hintTarget = target.AddComponent<HintTarget>();
      hintTarget.m_Rings = new ParticleEmitter[0];
      hintTarget.m_EffectTarget = Child(target, "Effect Target");
      return target;
    });
    display.m_hintEffect = Host.MakePrefab(() => new GameObject("Hint Effect", typeof(ParticleSystem), typeof(HintEffect)));
    display.m_glintEffect = Host.MakePrefab(() =>
    {
      GameObject glint = new GameObject("Glint");
      ParticleSystem particles = glint.AddComponent<ParticleSystem>();
      Host.SetField(particles, "m_loop", false);
      Host.SetField(particles, "m_duration", 0.5f);
      Host.SetField(particles, "m_startLifetime", 0.5f);
      return glint;
    });
    return go;
  }

  /// <summary>The map (it hides itself below the screen) with one page holding the node of the first level.</summary>
  static GameObject BuildMap()
  {
    GameObject go = Persistent("Map");
    go.transform.position = new Vector3(0f, 0f, -100f);
    Map map = go.AddComponent<Map>();
    Host.SetField(map, "m_guiSkin", Skin);
    Host.SetField(map, "m_pageTurnSound", new AudioClip[0]);
    Host.SetField(map, "m_mapPageParent", Child(go, "Pages"));
    Host.SetField(map, "m_playerPositionSprite", SpriteChild(go, "You Are Here"));
    GameObject page = Host.MakePrefab(() =>
    {
      GameObject root = new GameObject("Map Page");
      GameObject node = Hotspot(root, StartScene, new Vector3(0f, 0f, -1f), 120f, 120f);
      MapNodeButton button = node.AddComponent<MapNodeButton>();
      Host.SetField(button, "m_scenes", new string[] { StartScene });
      Host.SetField(button, "m_detailSprite", node.GetComponent<Sprite>());
      Host.SetField(button, "m_availableTaskSpriteUV", UV("Task Here"));
      Host.SetField(button, "m_noAvailableTaskSpriteUV", UV("No Task Here"));
      Host.SetField(button, "m_notAccessibleSpriteUV", UV("Not Accessible"));
      Host.SetField(button, "m_hoverSprites", new Renderer[0]);
      Host.SetField(button, "m_hoverTextSprites", new Renderer[0]);
      Host.SetField(root.AddComponent<MapPage>(), "m_nodes", new MapNodeButton[] { button });
      return root;
    });
    Host.SetField(map, "m_mapPagePrefabs", new MapPage[] { page.GetComponent<MapPage>() });
    return go;
  }

  // Dialog, journal, collectables ----------------------------------------------------------------------

  /// <summary>
  /// The full-screen dialog: its click collider (on only while a line is up), the bars with their in/out
  /// animations, the blur and its camera, the two portrait places, the line and the click prompt.
  /// </summary>
  static GameObject BuildCharacterDialog()
  {
    GameObject go = Persistent("Character Dialog");
    go.transform.position = new Vector3(0f, 0f, -300f);
    BoxCollider clicks = go.AddComponent<BoxCollider>();
    clicks.size = new Vector3(Screenx.NormalScreen.width, Screenx.NormalScreen.height, 1f);
    clicks.enabled = false;
    CharacterDialog dialog = go.AddComponent<CharacterDialog>();
    dialog.UpperBar = RenderedChild(go, "Upper Bar");
    Clips(dialog.UpperBar, "TopBarIn", "TopBarOut");
    dialog.LowerBar = RenderedChild(go, "Lower Bar");
    Clips(dialog.LowerBar, "BottomBarIn", "BottomBarOut");
    dialog.MovieBar = RenderedChild(go, "Movie Bar");
    dialog.Blur = RenderedChild(go, "Blur");
    Clips(dialog.Blur, "FadeIn", "FadeOut");
    dialog.BlurCam = Child(go, "Blur Camera").AddComponent<Camera>();
    dialog.CharacterTwo = Child(go, "Right Portrait", new Vector3(400f, 0f, 0f));
    dialog.CharacterList = new List<GameObject>();
    dialog.TextSprite = Child(go, "Line", new Vector3(0f, -300f, 0f)).AddComponent<SpriteText>();
    dialog.ClickText = RenderedChild(go, "Click To Continue");
    return go;
  }

  static GameObject RenderedChild(GameObject parent, string name)
  {
    GameObject go = Child(parent, name);
    go.AddComponent<MeshRenderer>();
    return go;
  }

  /// <summary>
  /// The journal: a root of its own (the book shows and hides its whole root) with the page container, the
  /// page buttons and the close button; one page, the arrival.
  /// </summary>
  static GameObject BuildJournal()
  {
    GameObject go = Persistent("Journal");
    go.transform.position = new Vector3(0f, 0f, -150f);
    Book book = Child(go, "Journal Page Container").AddComponent<Book>();
    book.m_journalItems = Child(go, "Pages");
    book.m_pageTurnSound = new AudioClip[0];
    book.m_guiSkin = Skin;
    JournalPageData arrival = new JournalPageData();
    arrival.m_name = "Arrival";
    arrival.m_prefab = Host.MakePrefab(() => new GameObject("Arrival Page"));
    book.m_journalPageData = new JournalPageData[] { arrival };
    book.m_pageLeftButton = PageButton(go, "Previous Page", -450f, true);
    book.m_pageRightButton = PageButton(go, "Next Page", 450f, false);
    Hotspot(go, "Close Journal", new Vector3(450f, 300f, -1f), 80f, 80f).AddComponent<CloseBookButton>();
    return go;
  }

  static BookPageButton PageButton(GameObject journal, string name, float x, bool previous)
  {
    GameObject go = Hotspot(journal, name, new Vector3(x, -300f, -1f), 80f, 80f);
    go.AddComponent<Sprite>();
    BookPageButton button = go.AddComponent<BookPageButton>();
    button.m_prevPage = previous;
    button.m_spriteUV = UV(name);
    return button;
  }

  /// <summary>The collectables' counter and its popup (the game's eggs and beans: none in this build).</summary>
  static GameObject BuildCollectables()
  {
    GameObject go = Persistent("Collectables");
    go.transform.position = new Vector3(0f, 250f, -20f);
    CollectableController collectables = go.AddComponent<CollectableController>();
    collectables.m_collectableEggsStateBools = new StateBool[0];
    collectables.m_collectableBeansStateBools = new StateBool[0];
    collectables.m_SEComplete = SECompleteVar;
    collectables.m_eggText = Text("You found an egg!");
    collectables.m_beanText = Text("You found a bean!");
    collectables.m_line = TextChild(go, "Line");
    collectables.m_progress = TextChild(go, "Progress");
    collectables.m_popup = Clips(go, "PopUpOut", "PopUpIn");
    collectables.m_popupSounds = new AudioClip[0];
    collectables.m_popupDelay = 1f;
    return go;
  }

  // Strategy guide -----------------------------------------------------------------------------------

  /// <summary>
  /// The guide, in front of the HUD: two chapters of two pages (each page with a thumbnail); its frame (made on
  /// opening) holds the titles, the page number and the close, previous, next and maps buttons. The build's
  /// demo option limits it to its first two pages.
  /// </summary>
  static GameObject BuildStrategyGuide()
  {
    GameObject go = Persistent("Strategy Guide");
    go.transform.position = new Vector3(0f, 0f, -200f);
    StrategyGuide guide = go.AddComponent<StrategyGuide>();
    guide.m_pageIndex = GuidePageVar;
    guide.m_openSounds = new AudioClip[0];
    guide.m_closeSounds = new AudioClip[0];
    guide.m_turnPageSounds = new AudioClip[0];
    guide.m_baseStrategyGuide = Host.MakePrefab(BuildGuideFrame);
    guide.m_baseParent = Child(go, "Frame").transform;
    guide.m_pageParent = Child(go, "Page").transform;
    guide.m_chapters = new StrategyGuideChapter[] { Chapter("First Steps", "Page 1", "Page 2"), Chapter("The Cave", "Page 3", "Cave Map") };
    guide.m_demoGameOption = CEDemoOption;
    guide.m_surveyGameOption = ScriptableObject.CreateInstance<OptionBool>();
    guide.m_surveyGameOption.name = "Survey";
    guide.m_demoMaxPage = 1;
    return go;
  }

  static GameObject BuildGuideFrame()
  {
    GameObject root = new GameObject("Guide Frame");
    StrategyGuideBase frame = root.AddComponent<StrategyGuideBase>();
    frame.m_chapterTitle = TextChild(root, "Chapter Title");
    frame.m_pageTitle = TextChild(root, "Page Title");
    frame.m_pageNumber = TextChild(root, "Page Number");
    GuiButton(root, "Close Guide", new Vector3(500f, 300f, -2f)).AddComponent<StrategyGuideButton>().m_buttonType = StrategyGuideButtonType.Close;
    GuideNav(root, "Previous", StrategyGuideNavButtonType.Previous, -300f);
    GuideNav(root, "Next", StrategyGuideNavButtonType.Next, 300f);
    GuideNav(root, "Maps", StrategyGuideNavButtonType.Jump, 0f).m_jumpToPageName = "cave map";
    return root;
  }

  static StrategyGuideNavButton GuideNav(GameObject frame, string name, StrategyGuideNavButtonType type, float x)
  {
    StrategyGuideNavButton button = GuiButton(frame, name, new Vector3(x, -300f, -2f)).AddComponent<StrategyGuideNavButton>();
    button.m_buttonType = type;
    return button;
  }

  static StrategyGuideChapter Chapter(string title, params string[] pages)
  {
    StrategyGuideChapter chapter = new StrategyGuideChapter();
    chapter.m_name = title;
    chapter.m_chapterTitle = Text(title);
    chapter.m_pages = Array.ConvertAll(pages, name =>
    {
      StrategyGuidePage page = new StrategyGuidePage();
      page.m_name = name.ToLowerInvariant();
      page.m_pageTitle = Text(name);
      page.m_prefab = Host.MakePrefab(() =>
      {
        GameObject root = new GameObject(name);
        GameObject thumbnail = GuiButton(root, "Thumbnail", new Vector3(-200f, 0f, -1f));
        StrategyGuideThumbnail enlarge = thumbnail.AddComponent<StrategyGuideThumbnail>();
        enlarge.m_enlargedPosition = new Vector3(0f, 0f, -3f);
        enlarge.m_enlargedScale = new Vector3(2f, 2f, 2f);
        return root;
      });
      return page;
    });
    return chapter;
  }
}
