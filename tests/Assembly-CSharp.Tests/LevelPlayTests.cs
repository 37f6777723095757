using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;
using Mode = InventoryItemTabManager.MANAGER_MODE;

namespace GameTests
{
  /// <summary>
  /// Level play: each test assembles the objects a level scene would hold (a Node, hotspots with their
  /// launchers and queues, the inventory ...) plus the engine init prefabs Node.Awake brings in, loads the
  /// scene as the player does and clicks through HybridInput at screen positions.
  /// </summary>
  public class LevelPlayTests : EngineTest
  {
    // P1
    [Fact]
    public void P1_ArriveInScene()
    {
      Level lv = new Level();
      StateBool visited = lv.Bool("visited Room1");
      StateBool introSeen = lv.Bool("intro seen");
      AudioClip music = new AudioClip("Room1 Music", 60f), ambience = new AudioClip("Room1 Wind", 30f);
      lv.Scene("Room1", () =>
      {
        Node node = Level.MakeNode();
        node.m_BGM = music;
        node.m_ambient = ambience;
        GameObject responder = new GameObject("First Responder");
        Level.Meta(responder);
        PromptableLauncher prompt = responder.AddComponent<PromptableLauncher>();
        prompt.m_queues = new LaunchInfo[] { new LaunchInfo { actionQueue = Level.Queue(responder, Level.Set(responder, introSeen)) } };
        node.m_firstResponder = prompt;
      });
      lv.Load("Room1");
      Host.RunSeconds(1f);

      Assert.Equal("Room1", lv.Location.Value);
      Assert.True(visited.Value);
      Assert.True(introSeen.Value);
      Assert.True(GameGUIManager.Visible && GameGUIManager.Interactive);
      Assert.Equal(music, AudioManager.BGMClip);
      Assert.Equal(ambience, AudioManager.AmbClip);
      Assert.Contains("location\tRoom1", Level.SavedLines("vars"));

      // Arriving again (a later load) does not bring the init prefabs in a second time.
      Node.LoadNode("Room1");
      Host.RunSeconds(0.5f);
      Assert.Single(Object.FindObjectsOfType(typeof(StateManager)));
      Assert.Single(Object.FindObjectsOfType(typeof(HybridInput)));
      Assert.Empty(Host.Exceptions);
    }

    // P2
    /// <summary>A desk with an interact tip and a hover name, the tip icons and the hover label.</summary>
    static HoverSceneName TipScene()
    {
      Level lv = new Level();
      HoverSceneName label = null;
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        GameObject icon = Host.MakePrefab(() =>
        {
          GameObject holder = new GameObject("Inspect Icon");
          Level.Child(holder, "Icon").AddComponent<MeshRenderer>().gameObject.AddComponent<InteractIcon>();
          return holder;
        });
        GameObject tips = new GameObject("InteractTipManager");
        tips.AddComponent<InteractTipManager>().m_interactIconPrefabs = Array.ConvertAll(new int[10], i => icon);

        GameObject labelObject = new GameObject("Hover Scene Name");
        label = labelObject.AddComponent<HoverSceneName>();
        label.m_holderSprite = Level.Child(labelObject, "Holder").AddComponent<Sprite>();
        label.m_spriteText = Level.Child(labelObject, "Text").AddComponent<PixelCorrectSpriteText>();
        label.m_hoverOffset = new Vector3(0f, 40f, 0f);

        GameObject root = new GameObject("Desk Root");
        Level.Meta(root);
        GameObject desk = Level.Hotspot("Desk", Vector3.zero, root);
        desk.AddComponent<InteractTip>().m_info = new InteractTipState[] { new InteractTipState { type = InteractionType.Inspect } };
        TaggedText deskName = ScriptableObject.CreateInstance<TaggedText>();
        deskName.text = "Old Desk";
        desk.AddComponent<HoverName>().m_nodeNameText = deskName;
      });
      lv.Load("Room1");
      Host.Frame();
      return label;
    }

    [Fact]
    public void P2_HoverAndInteractTips()
    {
      HoverSceneName label = TipScene();

      // Holding the finger on the desk raises its tip icon and, after a pause, its name.
      Level.Press(Vector3.zero);
      Host.RunSeconds(0.9f);
      InteractIcon shown = (InteractIcon)Object.FindObjectOfType(typeof(InteractIcon));
      Assert.NotNull(shown);
      Assert.InRange(shown.renderer.material.color.a, 0.3f, 0.5f);
      Assert.Equal("Old Desk", label.m_spriteText.Text);
      Assert.Equal(1f, label.m_spriteText.renderer.material.color.a, 3);

      // Let go and move off: the icon fades out and is gone, the name hides.
      Level.Release(Vector3.zero);
      HostInput.SetMousePosition(Level.ScreenOf(new Vector3(300f, 300f, 0f)));
      Host.RunSeconds(1f);
      Assert.Null(Object.FindObjectOfType(typeof(InteractIcon)));
      Assert.Null(HoverSceneName.HoveredObject);
      Assert.Equal(0f, label.m_spriteText.renderer.material.color.a, 3);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void FrustratedMissesRaiseTipsForAWhile()
    {
      TipScene();
      for (int i = 0; i < 3; i++) Level.Click(new Vector3(300f, 200f, 0f));
      Host.RunSeconds(0.5f);
      Assert.NotNull(Object.FindObjectOfType(typeof(InteractIcon)));
      Host.RunSeconds(7f);   // the misses count for 3 s, then the tip stays 5 s more
      Assert.NotNull(Object.FindObjectOfType(typeof(InteractIcon)));
      Host.RunSeconds(1.5f);
      Assert.Null(Object.FindObjectOfType(typeof(InteractIcon)));
    }

    // P3
    [Fact]
    public void P3_ClickHotspotRunsQueue()
    {
      Level lv = new Level();
      StateBool doorOpen = lv.Bool("door open");
      StateBool heardCreak = lv.Bool("heard creak");
      GameObject door = null;
      Appearance openLook = null;
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        GameObject root = new GameObject("Door Root");
        MetaState meta = Level.Meta(root, new StateVariableChecker(doorOpen));
        door = Level.Hotspot("Door", Vector3.zero, root);
        // The queue: open the door, wait, then remember the creak; nothing to do once it is open.
        ActionQueue queue = Level.Queue(door, Level.Set(door, doorOpen), Level.Wait(door, 0.5f), Level.Set(door, heardCreak));
        door.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, queue, null);
        GameObject look = new GameObject("Open Door Look");
        look.transform.parent = root.transform;
        openLook = Level.Look(look, meta, false, true);
      });
      lv.Load("Room1");
      Host.Frame();
      Assert.Equal(0, door.layer);

      Level.Click(Vector3.zero);
      Assert.True(doorOpen.Value);
      Assert.False(heardCreak.Value);
      Assert.Equal(1, door.transform.parent.GetComponent<MetaState>().State);
      Assert.Equal(2, door.layer);
      Host.RunSeconds(0.6f);
      Assert.True(heardCreak.Value);
      Assert.NotNull(openLook.GetComponent<Sprite>().GetSpriteUV());
      Assert.Empty(Host.Exceptions);
    }

    // P4
    [Fact]
    public void P4_CollectItemsIntoTabs()
    {
      Level lv = new Level();
      StateBool gotKey = lv.Bool("got key"), gotGem = lv.Bool("got gem"), madeAmulet = lv.Bool("made amulet");
      InventoryItem key = lv.Item("Key", false, gotKey), gem = lv.Item("Gem", false, gotGem), amulet = lv.Item("Amulet", true, madeAmulet);
      InventoryItemTabInfo task = lv.Tab("Amulet Task", amulet, madeAmulet, key, gem);
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        lv.Bar(new[] { key, gem, amulet }, task);
        GameObject root = new GameObject("Room");
        MetaState meta = Level.Meta(root);
        GameObject chest = Level.Hotspot("Chest", new Vector3(-200f, 100f, 0f), root);
        chest.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, Level.Queue(chest, Level.Set(chest, task.m_enablers[0], gotKey)));
        GameObject vase = Level.Hotspot("Vase", new Vector3(200f, 100f, 0f), root);
        vase.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, Level.Queue(vase, Level.Set(vase, gotGem)));
      });
      lv.Load("Room1");
      Host.Frame();

      // The chest gives the task and its first piece: the task's tab opens on its collection.
      Level.Click(new Vector3(-200f, 100f, 0f));
      Host.Frame();
      Assert.Equal(Mode.Collection, Level.BarMode);
      Assert.Single(Object.FindObjectsOfType(typeof(InventoryItemTab)));
      Assert.Single(Level.Shown(key));
      Assert.Single(Level.Shown(gem));
      Assert.Equal(1, task.m_tabIdStateVar.Value);

      // The vase gives the last piece: the created item is presented, and a click takes it.
      Level.Click(new Vector3(200f, 100f, 0f));
      Host.RunSeconds(2f);
      Assert.True(madeAmulet.Value);
      Assert.True(ItemPresentation.IsRunning());
      Assert.Contains("made amulet\tTrue", Level.SavedLines("vars"));
      Level.Click(Vector3.zero);
      Host.RunSeconds(2f);
      Assert.False(ItemPresentation.IsRunning());
      Assert.True(task.m_disablers[0].Value);
      Assert.True(task.IsComplete());
      Assert.Empty(Object.FindObjectsOfType(typeof(InventoryItemTab)));
      Assert.Equal(Mode.Inventory, Level.BarMode);
      Assert.Single(Level.Shown(amulet));
      Assert.Contains("Amulet Task done\tTrue", Level.SavedLines("vars"));
      Assert.Empty(Host.Exceptions);
    }

    // P5
    [Fact]
    public void P5_UseItemFromBarOrPutBack()
    {
      Level lv = new Level();
      StateBool gotCrowbar = lv.Bool("got crowbar"), usedCrowbar = lv.Bool("used crowbar"), gotRope = lv.Bool("got rope");
      StateBool crateOpen = lv.Bool("crate open");
      InventoryItem crowbar = lv.Item("Crowbar", true, gotCrowbar), rope = lv.Item("Rope", true, gotRope);
      crowbar.m_disablers = new StateBool[] { usedCrowbar };
      GameObject crate = null;
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        lv.Bar(new[] { crowbar, rope });
        GameObject root = new GameObject("Room");
        MetaState meta = Level.Meta(root, new StateVariableChecker(crateOpen));
        crate = Level.Hotspot("Crate", new Vector3(0f, 100f, 0f), root);
        crate.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, null, null);
        ItemClickLauncher use = crate.AddComponent<ItemClickLauncher>();
        use.m_item = crowbar;
        use.m_actionQueue = Level.Queue(crate, Level.Set(crate, usedCrowbar, crateOpen));
        use.m_info = new LinkedBool[] { new LinkedBool { val = true }, new LinkedBool { msiID = 1 } };
      });
      lv.Load("Room1");
      Host.Frame();
      gotCrowbar.Value = true;
      gotRope.Value = true;
      Host.Frame();
      Assert.Equal(2, crate.layer);

      // Rope picked up and dropped on empty ground: it flies back to its slot.
      Level.Press(Level.Slots[1]);
      Assert.Equal(rope, InventoryItemTabManager.CurrentlySelectedItem);
      Assert.Equal(0, crate.layer);
      Assert.Empty(Level.Shown(rope));
      Level.Drag(new Vector3(300f, 100f, 0f));
      Assert.Null(InventoryItemTabManager.CurrentlySelectedItem);
      Assert.NotNull(GameObject.Find("Inventory Pickup Actor Rope"));
      Host.RunSeconds(1.5f);
      Assert.Null(GameObject.Find("Inventory Pickup Actor Rope"));
      Assert.Single(Level.Shown(rope));

      // Rope on the crate: the crate does not take it, and it goes back too.
      Level.Press(Level.Slots[1]);
      Level.Drag(new Vector3(0f, 100f, 0f));
      Assert.False(crateOpen.Value);
      Assert.NotNull(GameObject.Find("Inventory Pickup Actor Rope"));
      Host.RunSeconds(1.5f);

      // Crowbar on the crate: its queue runs and the crowbar is used up.
      Level.Press(Level.Slots[0]);
      Assert.Equal(crowbar, InventoryItemTabManager.CurrentlySelectedItem);
      Level.Drag(new Vector3(0f, 100f, 0f));
      Host.Frame();
      Assert.True(crateOpen.Value);
      Assert.Equal(0, crowbar.Quantity);
      Assert.Null(InventoryItemTabManager.CurrentlySelectedItem);
      Assert.Null(GameObject.Find("Inventory Pickup Actor Crowbar"));
      Assert.Null(HybridInput.CurrentInterloper);
      Assert.Empty(Level.Shown(crowbar));
      Assert.Empty(Host.Exceptions);
    }

    // P6
    [Fact]
    public void P6_BrowseInventory()
    {
      Level lv = new Level();
      StateBool toldElsewhere = lv.Bool("told elsewhere");
      InventoryItem[] tools = Array.ConvertAll(new[] { "Hammer", "Saw", "Nails", "Glue" }, n => lv.Item(n, true, lv.Bool("got " + n)));
      InventoryItem feather = lv.Item("Feather", false, lv.Bool("got feather"));
      feather.m_availableInScene = "Garden";
      InventoryItemTabInfo birds = lv.Tab("Birds", null, lv.Bool("made nest"), feather);
      InventoryItem worm = lv.Item("Worm", false, lv.Bool("got worm"));
      InventoryItemTabInfo fish = lv.Tab("Fish", null, lv.Bool("made net"), worm);
      InventoryItemTabManager bar = null;
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        bar = lv.Bar(new[] { tools[0], tools[1], tools[2], tools[3], feather, worm }, birds, fish);
        bar.m_collectionAQElsewhere = Level.Queue(bar.gameObject, Level.Set(bar.gameObject, toldElsewhere));
        InventorySelectButton toInventory = Level.Hotspot("Inventory Button", new Vector3(-300f, -330f, -3f), null).AddComponent<InventorySelectButton>();
        Host.SetField(toInventory, "m_renderer", new Renderer[0]);
        Host.SetField(toInventory, "m_textRenderer", new Renderer[0]);
      });
      lv.Load("Room1");
      Host.Frame();
      foreach (InventoryItem tool in tools) tool.m_enablers[0].Value = true;
      birds.m_enablers[0].Value = true;
      fish.m_enablers[0].Value = true;
      Host.RunSeconds(1f);
      Assert.Equal(Mode.Collection, Level.BarMode);

      // Back to the inventory: three of the four tools show; the arrow scrolls to the fourth.
      Level.Click(new Vector3(-300f, -330f, 0f));
      Assert.Equal(Mode.Inventory, Level.BarMode);
      Assert.Empty(Level.Shown(tools[3]));
      Level.Click(Level.ScrollRight);
      Assert.Empty(Level.Shown(tools[0]));
      Assert.Equal(Level.Slots[2].x, Level.Shown(tools[3])[0].transform.position.x);

      // A task tab: the newer one (Fish) is in front; choosing Birds shows its collection.
      InventoryItemTab birdsTab = Array.Find((InventoryItemTab[])Object.FindObjectsOfType(typeof(InventoryItemTab)), t => t.TabInfo == birds);
      Assert.False(InventoryItemTabManager.IsSelectedItemTab(birdsTab));
      Host.RunSeconds(1f);
      Level.Click(birdsTab.transform.position);
      Assert.True(InventoryItemTabManager.IsSelectedItemTab(birdsTab));
      Assert.Equal(Mode.Collection, Level.BarMode);
      Assert.Single(Level.Shown(feather));
      Assert.Empty(Level.Shown(worm));
      Assert.Empty(Level.Shown(tools[0]));

      // Asking about the feather, which is found in another scene, gets the "elsewhere" answer.
      Level.Click(Level.CollectionSlots[0]);
      Host.Frame();
      Assert.True(toldElsewhere.Value);
      Assert.Empty(Host.Exceptions);
    }

    // P7
    [Fact]
    public void P7_ReceiveItem()
    {
      Level lv = new Level();
      StateBool gotLantern = lv.Bool("got lantern");
      InventoryItem lantern = lv.Item("Lantern", true, gotLantern);
      ItemPresentation window = null;
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        lv.Bar(new[] { lantern });
        window = (ItemPresentation)Object.FindObjectOfType(typeof(ItemPresentation));
      });
      lv.Load("Room1");
      Host.Frame();

      ItemPresentation.DisplayHOItem(lantern, gotLantern);
      Host.RunSeconds(1f);
      Assert.True(ItemPresentation.IsRunning());
      Assert.Equal(window, HybridInput.CurrentInterloper);
      Assert.Equal("Lantern", window.m_itemName.Text);
      Assert.True(window.m_activeItem.renderer.enabled);
      Assert.False(gotLantern.Value);

      Level.Click(new Vector3(300f, 200f, 0f));
      Assert.True(gotLantern.Value);
      Host.RunSeconds(2f);
      Assert.False(ItemPresentation.IsRunning());
      Assert.Null(HybridInput.CurrentInterloper);
      Assert.False(window.m_activeItem.renderer.enabled);
      Assert.Single(Level.Shown(lantern));
      Assert.Equal(Level.Slots[0].x, Level.Shown(lantern)[0].transform.position.x);
      Assert.Empty(Host.Exceptions);
    }

    // P8
    [Fact]
    public void P8_OpenAndCloseZoomup()
    {
      Level lv = new Level();
      StateBool gotLetter = lv.Bool("got letter");
      Zoomup closeUp = null;
      GameObject letter = null;
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        GameObject zoomups = new GameObject("Zoomups");
        closeUp = Level.Child(zoomups, "Drawer Zoomup").AddComponent<Zoomup>();
        letter = Level.Hotspot("Letter", new Vector3(200f, 0f, -1f), closeUp.gameObject);
        MetaState letterState = Level.Meta(letter, new StateVariableChecker(gotLetter));
        letter.AddComponent<ClickLauncher>().m_queues = Level.Launch(letterState, Level.Queue(letter, Level.Set(letter, gotLetter)), null);

        GameObject root = new GameObject("Desk Root");
        Level.Meta(root);
        GameObject drawer = Level.Hotspot("Drawer", Vector3.zero, root);
        OpenZoomup open = drawer.AddComponent<OpenZoomup>();
        open.m_zoomup = closeUp;
        open.m_info = Level.On();
        Level.GuiItem<BackButton>("Back Button", new Vector3(-400f, -300f, -5f));
      });
      lv.Load("Room1");
      Host.Frame();
      Assert.False(letter.activeInHierarchy);

      Level.Click(Vector3.zero);
      Assert.Equal(closeUp, Zoomup.Current);
      Host.RunSeconds(closeUp.m_fadeTime + 0.1f);
      Assert.False(closeUp.Transitioning);
      Assert.Equal(8, letter.layer);
      Level.Click(new Vector3(200f, 0f, 0f));
      Assert.True(gotLetter.Value);

      Level.Click(new Vector3(-400f, -300f, 0f));
      Assert.Null(Zoomup.Current);
      Host.RunSeconds(closeUp.m_fadeTime + 0.1f);
      Assert.False(letter.activeInHierarchy);
      Assert.Empty(Host.Exceptions);
    }

    // P9
    [Fact]
    public void P9_WalkToSceneAndBack()
    {
      Level lv = new Level();
      StateBool visitedHall = lv.Bool("visited Hall");
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        Level.Exit("Hall", new Vector3(300f, 0f, 0f));
      });
      lv.Scene("Hall", () =>
      {
        Level.MakeNode().m_backHotspot = Level.Exit("Room1", new Vector3(0f, -300f, 0f)).collider;
        Level.GuiItem<BackButton>("Back Button", new Vector3(-400f, -300f, -5f));
      });
      lv.Load("Room1");
      Host.Frame();

      Level.Click(new Vector3(300f, 0f, 0f));
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.1f);
      Assert.Equal("Hall", Application.loadedLevelName);
      Assert.Equal("Hall", lv.Location.Value);
      Assert.True(visitedHall.Value);
      Assert.Equal(1f, Time.timeScale);

      // Back: the GUI back button sends the click on to the node's back hotspot.
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.1f);
      Level.Click(new Vector3(-400f, -300f, 0f));
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.1f);
      Assert.Equal("Room1", Application.loadedLevelName);
      Assert.Equal("Room1", lv.Location.Value);
      Assert.Contains("location\tRoom1", Level.SavedLines("vars"));
      Assert.Empty(Host.Exceptions);
    }

    // P10
    /// <summary>A ChallengeMap node and its paths; a path named "!X" to X is locked.</summary>
    static string MapNode(string name, string xy, params string[] paths) =>
      "<node name='" + name + "' " + xy + "><paths>" + string.Concat(Array.ConvertAll(paths, p => "<path name='" + p.TrimStart('!') +
      "'><metastates>" + (p[0] == '!' ? "<metastate index='0' active='false'><statevars/></metastate>" : "") + "</metastates></path>")) + "</paths><challenges/></node>";

    [Fact]
    public void P10_TravelWithMap()
    {
      Level lv = new Level();
      string[] rooms = { "A", "B", "C", "D", "E" };
      StateBool[] visited = Array.ConvertAll(rooms, room => lv.Bool("visited " + room));
      // A ring A-B-C-D with the short way A-D, and E behind a locked path from B.
      string nodes = MapNode("A", "x='0' y='0'", "B", "D") + MapNode("B", "x='0' y='0.3'", "A", "C", "!E") + MapNode("C", "x='0.3' y='0.3'", "B", "D") +
        MapNode("D", "x='0.3' y='0'", "C", "A") + MapNode("E", "x='0' y='0.6'", "B") + MapNode("EndGame", "x='0' y='0'");
      Host.RegisterAsset("ChallengeMap", new TextAsset(("<world><map>" + nodes + "</map></world>").Replace('\'', '"')));
      Dictionary<string, Collider> buttons = new Dictionary<string, Collider>();
      System.Action buildRoom = () =>
      {
        Level.MakeNode();
        new GameObject("StaticInit").AddComponent<StaticInit>().m_challengeGraph = new TextAsset(string.Empty);
        GameObject mapObject = new GameObject("Map");
        mapObject.transform.position = new Vector3(0f, 0f, -2f);
        Map map = mapObject.AddComponent<Map>();
        GameObject page = Host.MakePrefab(() =>
        {
          GameObject root = new GameObject("Map Page");
          MapPage mapPage = root.AddComponent<MapPage>();
          Host.SetField(mapPage, "m_nodes", Array.ConvertAll(rooms, room =>
          {
            GameObject go = Level.Hotspot("Node " + room, new Vector3(-300f + 150f * Array.IndexOf(rooms, room), 200f, 0f), root);
            MapNodeButton button = go.AddComponent<MapNodeButton>();
            Host.SetField(button, "m_scenes", new string[] { room });
            Host.SetField(button, "m_detailSprite", go.AddComponent<Sprite>());
            foreach (string look in new[] { "m_availableTaskSpriteUV", "m_noAvailableTaskSpriteUV", "m_notAccessibleSpriteUV" })
              Host.SetField(button, look, Level.UV(look));
            Host.SetField(button, "m_hoverSprites", new Renderer[0]);
            Host.SetField(button, "m_hoverTextSprites", new Renderer[0]);
            return button;
          }));
          return root;
        });
        Host.SetField(map, "m_mapPagePrefabs", new MapPage[] { page.GetComponent<MapPage>() });
        Host.SetField(map, "m_mapPageParent", Level.Child(mapObject, "Pages"));
        Host.SetField(map, "m_playerPositionSprite", Level.Child(mapObject, "You Are Here").AddComponent<Sprite>());
        Level.GuiItem<Button3D>("Map Button", new Vector3(400f, -300f, -5f)).gameObject.AddComponent<MapButton>();
      };
      foreach (string room in rooms) lv.Scene(room, buildRoom);
      lv.Load("A");
      Host.Frame();
      foreach (StateBool v in visited) v.Value = true;

      Level.Click(new Vector3(400f, -300f, 0f));
      Assert.True(Map.Open);
      Host.Frame();
      foreach (MapNodeButton button in Object.FindObjectsOfType(typeof(MapNodeButton)))
        buttons[button.GetRootSceneName()] = button.collider;
      Assert.False(buttons["E"].enabled);
      Assert.True(buttons["D"].enabled);

      // The way to D is the one step along A-D, not round the ring.
      Assert.True(Map.NodeAccessible("D"));
      Assert.Equal(new[] { "A", "D" }, ChallengeMap.Pathfinder.Solution.ConvertAll(n => ((ChallengeMapNode)n).name));

      Level.Click(new Vector3(150f, 200f, 0f));
      Assert.False(Map.Open);
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.1f);
      Assert.Equal("D", Application.loadedLevelName);
      Assert.Equal("D", lv.Location.Value);
      Assert.Empty(Host.Exceptions);
    }

    // P14
    [Fact]
    public void P14_SkipCutscene()
    {
      Level lv = new Level();
      StateBool sawEnding = lv.Bool("saw ending");
      StateBool cutscenePlaying = lv.Bool("cutscene playing");
      StateBool arrived = lv.Bool("arrived in Hall");
      ActionQueue cutscene = null;
      GameObject skip = null;
      System.Action skipButton = () =>
      {
        skip = Level.Hotspot("Skip Button", new Vector3(450f, -330f, -5f), null);
        skip.AddComponent<MeshRenderer>();
        skip.AddComponent<SkipButton>();
      };
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        GameObject go = new GameObject("Cutscene");
        cutscene = Level.Queue(go, Level.Set(go, cutscenePlaying), Level.Wait(go, 10f), Level.Gui(go, false), Level.Set(go, sawEnding));
        skipButton();
        Level.Exit("Hall", new Vector3(300f, 0f, 0f));
      });
      // The Hall's arrival cutscene, started by its node: a long wait, then the state it sets, saved.
      lv.Scene("Hall", () =>
      {
        GameObject go = new GameObject("Arrival");
        Level.Meta(go);
        PromptableLauncher prompt = go.AddComponent<PromptableLauncher>();
        prompt.m_queues = new LaunchInfo[] { new LaunchInfo { actionQueue = Level.Queue(go, Level.Wait(go, 10f), Level.Set(go, arrived), go.AddComponent<SaveAction>()) } };
        Level.MakeNode().m_firstResponder = prompt;
        skipButton();
      });
      lv.Load("Room1");
      Host.Frame();
      Assert.Equal(2, skip.layer);

      cutscene.StartActionQueue();
      Host.RunSeconds(1f);
      Assert.True(cutscenePlaying.Value);
      Assert.Equal(0, skip.layer);

      Level.Click(new Vector3(450f, -330f, 0f));
      Host.Frame();
      Assert.True(sawEnding.Value);
      Assert.False(GameGUIManager.Visible);
      Assert.Equal(2, skip.layer);
      Assert.True(Time.time < 2f);

      // Walking to the Hall: its arrival cutscene becomes skippable once the fade has let go of the lockout.
      Level.Click(new Vector3(300f, 0f, 0f));
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.1f);
      Assert.Equal("Hall", Application.loadedLevelName);
      Assert.Equal(0, skip.layer);
      Level.Click(new Vector3(450f, -330f, 0f));
      Host.Frame();
      Assert.True(arrived.Value);
      Assert.Contains("arrived in Hall\tTrue", Level.SavedLines("vars"));
      Assert.Equal(2, skip.layer);
      Assert.True(Time.time < 4f);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SkipIsRefusedDuringLockout()
    {
      Level lv = new Level();
      StateBool sawEnding = lv.Bool("saw ending");
      ActionQueue cutscene = null;
      lv.Scene("Room1", () =>
      {
        Level.MakeNode();
        GameObject go = new GameObject("Cutscene");
        cutscene = Level.Queue(go, Level.Wait(go, 2f), Level.Set(go, sawEnding));
      });
      lv.Load("Room1");
      Host.Frame();
      cutscene.StartActionQueue();
      Host.RunSeconds(0.5f);
      SkippableLockout.Add();
      SkipManager.TriggerSkip();
      SkippableLockout.Subtract();
      Host.RunSeconds(0.5f);
      Assert.False(sawEnding.Value);
      Host.RunSeconds(1.1f);
      Assert.True(sawEnding.Value);
    }

    // P20
    /// <summary>One run of the game: the title, a level Room1, a level Room2 and the journal (game init).</summary>
    static Level SaveGameRun(out StateBool doorOpen, out StateBool diaryFound)
    {
      Level lv = new Level();
      doorOpen = lv.Bool("door open");
      StateBool diary = diaryFound = lv.Bool("diary found");
      lv.GameInit("Journal", () =>
      {
        GameObject root = new GameObject("Journal");
        root.AddComponent<DontDestroyOnLoad>();
        Book book = Level.Child(root, "Journal Page Container").AddComponent<Book>();
        book.m_journalItems = Level.Child(root, "Pages");
        book.m_pageTurnSound = new AudioClip[0];
        book.m_journalPageData = new JournalPageData[]
        {
          new JournalPageData { m_name = "Arrival", m_prefab = Host.MakePrefab(() => new GameObject("Arrival Page")) },
          new JournalPageData { m_name = "Diary", m_prefab = Host.MakePrefab(() => new GameObject("Diary Page")), m_var = diary },
        };
        book.m_pageLeftButton = Level.Child(root, "Prev").AddComponent<Sprite>().gameObject.AddComponent<BookPageButton>();
        book.m_pageRightButton = Level.Child(root, "Next").AddComponent<Sprite>().gameObject.AddComponent<BookPageButton>();
        return root;
      });
      lv.Scene("title", () =>
      {
        Node node = Level.MakeNode();
        node.m_titleInitOnly = true;
        node.m_saveOnArrival = false;
      });
      lv.Scene("Room1", () => Level.MakeNode());
      lv.Scene("Room2", () => Level.MakeNode());
      return lv;
    }

    static int[] JournalRecency()
    {
      Book book = Book.InstanceTransform.GetComponent<Book>();
      return Array.ConvertAll(book.m_journalPageData, page => page.Recency);
    }

    [Fact]
    public void P20_SaveAndLoadProgress()
    {
      StateBool doorOpen, diaryFound;
      Level lv = SaveGameRun(out doorOpen, out diaryFound);
      lv.Load("title");
      ProfileManager.CurrentProfile = ProfileManager.CreateProfile("Ann");
      Node.LoadNode("Room1");
      Host.Frame();
      doorOpen.Value = true;
      diaryFound.Value = true;
      DifficultyManager.SetAdvanced();
      Book.Open = true;   // the journal records the new page when it is opened
      Book.Open = false;
      int[] journal = JournalRecency();
      Assert.True(journal[1] >= 0);
      Node.LoadNode("Room2");   // arriving saves
      Host.Frame();

      // A new run of the game with the same save folder: the title takes the last profile, Continue goes on.
      Host.Reset(m_dataPath);
      ProcessStatics.Restore();
      lv = SaveGameRun(out doorOpen, out diaryFound);
      lv.Load("title");
      ProfileManager.CurrentProfile = ProfileManager.GetLastProfile();
      Assert.Equal("Ann", ProfileManager.CurrentProfile.Name);
      Assert.Equal("Room2", lv.Location.Value);
      Node.LoadNode(lv.Location.Value);
      Host.Frame();
      Assert.Equal("Room2", Application.loadedLevelName);
      Assert.True(doorOpen.Value);
      Assert.True(diaryFound.Value);
      Assert.Equal(DifficultyType.Advanced, DifficultyManager.GetDifficulty());
      Assert.Equal(journal, JournalRecency());
      Assert.False(ProfileManager.CurrentProfile.Corrupted);
      Assert.Empty(Host.Exceptions);
    }
  }

  /// <summary>What a level scene and the engine init prefabs hold, built as a scene load would.</summary>
  sealed class Level
  {
    public readonly StateString Location = Var<StateString>("location");
    readonly List<StateVariable> m_vars = new List<StateVariable>();
    readonly StateInt m_seed = Var<StateInt>("HO seed");
    readonly StateBool m_true = Var<StateBool>("true");
    readonly StateInt m_tabIds = Var<StateInt>("inventory tab ids");
    readonly StateBool m_seComplete = Var<StateBool>("SE complete");
    bool m_registered;

    public Level() { m_vars.AddRange(new StateVariable[] { Location, m_seed, m_true, m_tabIds, m_seComplete }); }

    public StateBool Bool(string name) { StateBool v = Var<StateBool>(name); m_vars.Add(v); return v; }
    public StateInt Int(string name) { StateInt v = Var<StateInt>(name); m_vars.Add(v); return v; }

    public static T Var<T>(string name) where T : ScriptableObject { T v = ScriptableObject.CreateInstance<T>(); v.name = name; return v; }

    // Engine init prefabs (Resources/EngineTitleInitPrefabs), registered as the Transforms Node loads.

    void RegisterInit()
    {
      if (m_registered) return;
      m_registered = true;
      Prefab("EngineTitleInitPrefabs/StateManager", () =>
      {
        StateManager state = Persistent("StateManager").AddComponent<StateManager>();
        state.m_allVars = m_vars.ToArray();
        state.m_profileLocationVar = Location;
        state.m_profileHOSeedVar = m_seed;
        state.m_trueVar = m_true;
        return state.gameObject;
      });
      Prefab("EngineTitleInitPrefabs/AudioManager", () =>
      {
        GameObject go = Persistent("AudioManager");
        AudioManager audio = go.AddComponent<AudioManager>();
        audio.m_BGMAudioSource = Child(go, "BGM").AddComponent<AudioSource>();
        audio.m_AmbAudioSource = Child(go, "Ambience").AddComponent<AudioSource>();
        audio.m_voiceAudioSource = Child(go, "Voice").AddComponent<AudioSource>();
        return go;
      });
      Prefab("EngineTitleInitPrefabs/DifficultyManager", () =>
      {
        DifficultyManager d = Persistent("DifficultyManager").AddComponent<DifficultyManager>();
        d.m_glintMin = 5f; d.m_glintMax = 60f; d.m_glintDefault = 15f; d.m_glintAdvanced = 30f;
        d.m_hintMin = 10f; d.m_hintMax = 120f; d.m_hintDefault = 60f; d.m_hintAdvanced = 120f;
        d.m_minigameMin = 30f; d.m_minigameMax = 300f; d.m_minigameDefault = 120f; d.m_minigameAdvanced = 240f;
        d.m_textCluesDefault = true; d.m_tutorialsEnabledDefault = true;
        d.m_altSubtitles = new SubtitledAudio[0];
        return d.gameObject;
      });
      Prefab("EngineTitleInitPrefabs/CursorController", () =>
      {
        CursorController cursor = Persistent("CursorController").AddComponent<CursorController>();
        cursor.m_hardCursors = new HardCursor[] { new HardCursor { m_name = "Default", m_filename = "Default" } };
        cursor.m_softCursors = new SoftCursor[] { new SoftCursor { m_name = "Default", m_graphic = new Texture2D(32, 32), m_dimensions = new Vector2(32f, 32f) } };
        return cursor.gameObject;
      });
      Prefab("EngineTitleInitPrefabs/HybridInput", () => new GameObject("HybridInput", typeof(DontDestroyOnLoad), typeof(HybridInput)));
      Prefab("EngineTitleInitPrefabs/SkippableLockout", () => new GameObject("SkippableLockout", typeof(DontDestroyOnLoad), typeof(SkippableLockout)));
      Prefab("EngineTitleInitPrefabs/FullscreenFader", () => new GameObject("FullscreenFader", typeof(DontDestroyOnLoad), typeof(MeshFilter), typeof(FullscreenFader)));
    }

    /// <summary>A prefab of Resources/GameInitPrefabs, brought in by the first game level.</summary>
    public void GameInit(string name, Func<GameObject> build) { Prefab("GameInitPrefabs/" + name, build); }

    static void Prefab(string path, Func<GameObject> build) { Host.RegisterAsset(path, Host.MakePrefab(build).transform); }

    static GameObject Persistent(string name) => new GameObject(name, typeof(DontDestroyOnLoad));

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
      GameObject go = new GameObject(name, components);
      if (parent != null) go.transform.parent = parent.transform;
      return go;
    }

    // Scenes

    public void Scene(string name, System.Action build)
    {
      RegisterInit();
      Host.RegisterScene(name, () => { build(); SceneBase.MainCamera(); });
    }

    public void Load(string name) { Host.LoadFirstScene(name); }

    /// <summary>A game level's Node: jumping straight into it does title and game init with a test profile.</summary>
    public static Node MakeNode()
    {
      Node node = new GameObject("Node").AddComponent<Node>();
      node.m_titleInitOnly = false;
      return node;
    }

    /// <summary>The lines of a file of the current profile.</summary>
    public static string[] SavedLines(string file)
    {
      string folder = (string)Host.GetField(ProfileManager.CurrentProfile, "Folder");
      return File.ReadAllLines(folder + file + ".txt");
    }

    // Scene objects

    public static MetaState Meta(GameObject go, params StateVariableChecker[] stateChecks)
    {
      MetaState meta = go.AddComponent<MetaState>();
      MetaStateInfo[] states = new MetaStateInfo[stateChecks.Length + 1];
      states[0] = new MetaStateInfo(meta) { name = "Default", id = 0 };
      for (int i = 0; i < stateChecks.Length; i++)
        states[i + 1] = new MetaStateInfo(meta) { name = "State " + (i + 1), id = i + 1, checks = new StateVariableChecker[] { stateChecks[i] } };
      meta.States = states;
      return meta;
    }

    public static LinkedBool[] On() { return new LinkedBool[] { new LinkedBool { val = true } }; }

    public static Mode BarMode { get { return InventoryItemTabManager.GetInventoryMode(); } }

    /// <summary>A way out to another scene (under a meta state of its own).</summary>
    public static MoveToNode Exit(string scene, Vector3 position)
    {
      GameObject root = new GameObject("Exit Root");
      Meta(root);
      MoveToNode move = Hotspot("To " + scene, position, root).AddComponent<MoveToNode>();
      move.m_nodeName = scene;
      move.m_info = On();
      return move;
    }

    public static LaunchInfo[] Launch(MetaState meta, params ActionQueue[] perState) =>
      Array.ConvertAll(meta.States, st => new LaunchInfo { msiID = st.id, actionQueue = perState[st.id] });

    /// <summary>A clickable object: a box collider 100 units wide around the position.</summary>
    public static GameObject Hotspot(string name, Vector3 position, GameObject parent, params Type[] components)
    {
      GameObject go = Child(parent, name, components);
      go.transform.position = position;
      go.AddComponent<BoxCollider>().size = new Vector3(100f, 100f, 1f);
      return go;
    }

    /// <summary>A GUI item (with its renderer) on a hotspot.</summary>
    public static T GuiItem<T>(string name, Vector3 position) where T : Component => Hotspot(name, position, null, typeof(MeshRenderer)).AddComponent<T>();

    public static Appearance Look(GameObject go, MetaState meta, params bool[] shownPerState)
    {
      go.AddComponent<Sprite>().m_spriteUV = UV(go.name);
      return Add<Appearance>(go, a => a.m_vis = Array.ConvertAll(meta.States, st => new AppearanceInfo { msiID = st.id, enabled = shownPerState[st.id] }));
    }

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

    /// <summary>A component added with its serialized fields set (before it wakes, as in a scene).</summary>
    public static T Add<T>(GameObject go, Action<T> set) where T : Component { T c = go.AddComponent<T>(); set(c); return c; }

    public static ActionQueue Queue(GameObject go, params ActionQueueElement[] actions) => Add<ActionQueue>(go, q => q.m_actions = new List<ActionQueueElement>(actions));
    public static SetStateVarsAction Set(GameObject go, params StateVariable[] setTrue) => Add<SetStateVarsAction>(go, a => a.m_sets = Array.ConvertAll(setTrue, v => new StateVariableSetter(v)));
    public static WaitForSecondsAction Wait(GameObject go, float seconds) => Add<WaitForSecondsAction>(go, a => a.m_seconds = seconds);
    public static ShowGUIAction Gui(GameObject go, bool show) => Add<ShowGUIAction>(go, a => a.m_showGUI = show);

    // Inventory

    /// <summary>The bar's slots, left to right, on the bottom of the screen (world positions).</summary>
    public static readonly Vector3[] Slots = { new Vector3(-100f, -330f, -3f), new Vector3(0f, -330f, -3f), new Vector3(100f, -330f, -3f) };
    public static readonly Vector3[] CollectionSlots = { new Vector3(-100f, -250f, -3f), new Vector3(0f, -250f, -3f), new Vector3(100f, -250f, -3f) };
    public static readonly Vector3 ScrollRight = new Vector3(200f, -330f, -3f);

    public InventoryItem Item(string name, bool created, params StateBool[] enablers)
    {
      InventoryItem item = Var<InventoryItem>(name);
      item.m_name = name;
      item.m_isCreated = created;
      item.m_enablers = enablers;
      item.m_icon = UV(name);
      return item;
    }

    public InventoryItemTabInfo Tab(string name, InventoryItem created, StateBool createdVar, params InventoryItem[] collection)
    {
      InventoryItemTabInfo tab = Var<InventoryItemTabInfo>(name);
      tab.m_name = name;
      tab.m_tabIdStateVar = Int(name + " id");
      tab.m_createdItem = created;
      tab.m_createdItemStateVar = createdVar;
      tab.m_ItemCollection = collection;
      tab.m_enablers = new StateBool[] { Bool(name + " on") };
      tab.m_disablers = new StateBool[] { Bool(name + " done") };
      return tab;
    }

    static Sprite SpriteChild(GameObject parent, string name) { return Child(parent, name).AddComponent<Sprite>(); }

    static SpriteAnimation Animated(GameObject parent, string name) => Add<SpriteAnimation>(SpriteChild(parent, name).gameObject, a =>
    {
      a.m_secondsPerFrame = 0.05f;
      a.m_sequence = Var<SpriteSequence>(name);
      a.m_sequence.sprites = new SpriteUV[] { UV(name + " 1"), UV(name + " 2") };
      a.m_sequence.offsets = new Vector2[2];
    });

    /// <summary>
    /// The inventory bar (tab manager, its prefabs, slots, scroll arrows, cursor follower), the tooltip and
    /// the item presentation window, in the scene being built.
    /// </summary>
    public InventoryItemTabManager Bar(InventoryItem[] items, params InventoryItemTabInfo[] tabs)
    {
      GameObject go = new GameObject("Inventory");
      go.transform.position = new Vector3(0f, -330f, -3f);
      InventoryItemTabManager bar = go.AddComponent<InventoryItemTabManager>();
      bar.m_inventoryTabManagerIdStateVar = m_tabIds;
      bar.m_SEComplete = m_seComplete;
      bar.m_SEYPos = bar.m_CEYPos = -330f;
      bar.m_itemList = Var<InventoryItemList>("Items");
      bar.m_itemList.m_inventoryItems = items;
      bar.m_tabList = Var<InventoryItemTabList>("Tabs");
      bar.m_tabList.m_inventoryItemTabs = tabs;
      bar.m_cancelItemSound = new AudioClip("Cancel", 0.2f);
      bar.m_inventoryItemSlots = Array.ConvertAll(Slots, p => Hotspot("Slot", p, go, typeof(InventoryButton)));
      bar.m_itemCollectionSlots = Array.ConvertAll(CollectionSlots, p => Hotspot("Collection Slot", p, go, typeof(InventoryItemCollectionButton)));
      for (int i = 0; i < Slots.Length; i++)
      {
        bar.m_inventoryItemSlots[i].GetComponent<InventoryButton>().m_slotNumber = i;
        bar.m_itemCollectionSlots[i].GetComponent<InventoryItemCollectionButton>().m_slotNumber = i;
      }
      bar.m_inventoryBackground = Child(go, "Background", typeof(MeshRenderer));
      bar.m_inventoryScrollLeft = Scroll(go, new Vector3(-200f, -330f, -3f), -1);
      bar.m_inventoryScrollRight = Scroll(go, ScrollRight, 1);
      bar.m_inventoryItemCursorFollower = SpriteChild(go, "Held Item").gameObject.AddComponent<CursorFollower>();
      bar.m_itemAnimationParticle = Host.MakePrefab(() => new GameObject("Sparkles", typeof(ParticleEmitter)));
      bar.m_itemDisplayPrefab = Host.MakePrefab(() =>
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
        display.m_quantitySpriteUVs = Array.ConvertAll(new int[10], i => UV("digit"));
        return root;
      }).GetComponent<InventoryDisplayItem>();
      bar.m_itemTabDisplayPrefab = Host.MakePrefab(() =>
      {
        GameObject root = new GameObject("Tab");
        root.AddComponent<BoxCollider>().size = new Vector3(100f, 40f, 1f);
        InventoryItemTab tab = root.AddComponent<InventoryItemTab>();
        string[] pieces = { "m_left", "m_mid", "m_right", "m_inactiveLeft", "m_inactiveMid", "m_inactiveRight", "m_hoverLeft", "m_hoverMid", "m_hoverRight" };
        foreach (string piece in pieces) Host.SetField(tab, piece, Child(root, piece, typeof(MeshRenderer)));
        Host.SetField(tab, "m_renderer", root.GetComponentsInChildren<Renderer>());
        tab.m_tabTextMesh = Child(root, "Label", typeof(MeshFilter)).AddComponent<PixelCorrectSpriteText>();
        Host.SetField(tab, "m_shimmer", SpriteChild(root, "Shimmer").gameObject);
        return root;
      }).GetComponent<InventoryItemTab>();

      InventoryTab tooltip = new GameObject("Tooltip").AddComponent<InventoryTab>();
      tooltip.m_tooltipBacking = SpriteChild(tooltip.gameObject, "Backing");
      tooltip.m_tooltipTextMesh = Child(tooltip.gameObject, "Text").AddComponent<PixelCorrectSpriteText>();
      tooltip.m_touchScreenTooltipActiveTime = 2f;

      GameObject window = new GameObject("Item Presentation");
      window.transform.position = new Vector3(0f, 0f, -6f);
      ItemPresentation presentation = window.AddComponent<ItemPresentation>();
      presentation.m_window = Child(window, "Window", typeof(MeshRenderer));
      presentation.m_itemStarBurst = SpriteChild(window, "Star Burst").gameObject;
      presentation.m_activeItem = SpriteChild(window, "Item");
      presentation.m_activeItem.gameObject.AddComponent<SpriteAnimation>();
      presentation.m_itemName = Child(window, "Name").AddComponent<PixelCorrectSpriteText>();
      presentation.m_altText = Child(window, "Alt Text").AddComponent<PixelCorrectSpriteText>();
      presentation.m_defaultAltText = Var<TaggedText>("Alt");
      presentation.m_defaultAltText.text = "Click to take it";
      return bar;
    }

    static InventoryScrollButton Scroll(GameObject bar, Vector3 position, int adjustment) => Add<InventoryScrollButton>(Hotspot("Scroll", position, bar), s =>
    {
      s.m_adjustment = adjustment;
      s.m_sprite = s.gameObject.AddComponent<Sprite>();
      s.m_regularUV = UV("arrow");
      s.m_hoverUV = UV("arrow lit");
    });

    /// <summary>The item displays of the bar that show the item.</summary>
    public static List<InventoryDisplayItem> Shown(InventoryItem item)
    {
      List<InventoryDisplayItem> shown = new List<InventoryDisplayItem>();
      foreach (InventoryDisplayItem d in Object.FindObjectsOfType(typeof(InventoryDisplayItem)))
        if (d.Item == item && d.m_shown) shown.Add(d);
      return shown;
    }

    // Input

    public static Vector3 ScreenOf(Vector3 world) { return new Vector3(world.x + Screen.width / 2f, world.y + Screen.height / 2f, 0f); }

    public static void Press(Vector3 world)
    {
      HostInput.SetMousePosition(ScreenOf(world));
      HostInput.SetMouseButton(0, true);
      Host.Frame();
    }

    public static void Release(Vector3 world)
    {
      HostInput.SetMousePosition(ScreenOf(world));
      HostInput.SetMouseButton(0, false);
      Host.Frame();
    }

    public static void Click(Vector3 world) { Press(world); Release(world); }

    /// <summary>Held down, moved over to the target in a few frames, let go there.</summary>
    public static void Drag(Vector3 to)
    {
      for (int i = 0; i < 3; i++)
      {
        HostInput.SetMousePosition(ScreenOf(to));
        Host.Frame();
      }
      Release(to);
    }
  }
}
