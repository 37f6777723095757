using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;
using Mode = InventoryItemTabManager.MANAGER_MODE;

namespace GameTests
{
  /// <summary>
  /// Level play: each test makes the content a level scene would hold (hotspots with their launchers and
  /// queues, items, close-ups, exits), plays into it from the start (Level.Play) and clicks through
  /// HybridInput at screen positions, on the HUD the start created.
  /// </summary>
  public class LevelPlayTests : EngineTest
  {
    public LevelPlayTests() { GameSetup.Register(); }

    static StateBool Visited(string scene) { return (StateBool)StateManager.FindVariable("visited " + scene); }

    // P1
    [Fact]
    public void P1_ArriveInScene()
    {
      StateBool introSeen = Level.Bool("intro seen");
      AudioClip music = new AudioClip("Room1 Music", 60f), ambience = new AudioClip("Room1 Wind", 30f);
      Level.FirstLevel(node =>
      {
        node.m_BGM = music;
        node.m_ambient = ambience;
        GameObject responder = new GameObject("First Responder");
        Level.Meta(responder);
        PromptableLauncher prompt = responder.AddComponent<PromptableLauncher>();
        prompt.m_queues = new LaunchInfo[] { new LaunchInfo { actionQueue = Level.Queue(responder, Level.Set(responder, introSeen)) } };
        node.m_firstResponder = prompt;
      });
      Level.Play();

      Assert.Equal(GameSetup.StartScene, GameSetup.LocationVar.Value);
      Assert.True(Visited(GameSetup.StartScene).Value);
      Assert.True(introSeen.Value);
      Assert.True(GameGUIManager.Visible && GameGUIManager.Interactive);
      Assert.Equal(music, AudioManager.BGMClip);
      Assert.Equal(ambience, AudioManager.AmbClip);
      Assert.Contains("location\t" + GameSetup.StartScene, Level.SavedLines("vars"));

      // Arriving again (a later load) does not bring the init prefabs in a second time.
      Node.LoadNode(GameSetup.StartScene);
      Host.RunSeconds(0.5f);
      Assert.Single(Object.FindObjectsOfType(typeof(StateManager)));
      Assert.Single(Object.FindObjectsOfType(typeof(HybridInput)));
      Assert.Single(Object.FindObjectsOfType(typeof(InventoryItemTabManager)));
      Assert.Empty(Host.Exceptions);
    }

    // P2
    /// <summary>A desk with an interact tip and a hover name.</summary>
    static HoverSceneName TipScene()
    {
      Level.FirstLevel(node =>
      {
        GameObject root = new GameObject("Desk Root");
        Level.Meta(root);
        GameObject desk = Level.Hotspot("Desk", Vector3.zero, root);
        desk.AddComponent<InteractTip>().m_info = new InteractTipState[] { new InteractTipState { type = InteractionType.Inspect } };
        TaggedText deskName = ScriptableObject.CreateInstance<TaggedText>();
        deskName.text = "Old Desk";
        desk.AddComponent<HoverName>().m_nodeNameText = deskName;
      });
      Level.Play();
      return (HoverSceneName)Object.FindObjectOfType(typeof(HoverSceneName));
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
      HostInput.SetMousePosition(Level.ScreenOf(new Vector3(300f, 200f, 0f)));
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
      StateBool doorOpen = Level.Bool("door open");
      StateBool heardCreak = Level.Bool("heard creak");
      GameObject door = null;
      Appearance openLook = null;
      Level.FirstLevel(node =>
      {
        GameObject root = new GameObject("Door Root");
        MetaState meta = Level.Meta(root, new StateVariableChecker(doorOpen));
        door = Level.Hotspot("Door", Vector3.zero, root);
        // The queue: open the door, wait, then remember the creak; nothing to do once it is open.
        ActionQueue queue = Level.Queue(door, Level.Set(door, doorOpen), Level.Wait(door, 0.5f), Level.Set(door, heardCreak));
        door.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, queue, null);
        GameObject look = Level.Child(root, "Open Door Look");
        look.AddComponent<Sprite>().m_spriteUV = GameSetup.UV(look.name);
        openLook = Level.Add<Appearance>(look, a => a.m_vis = new AppearanceInfo[] { new AppearanceInfo { msiID = 0, enabled = false }, new AppearanceInfo { msiID = 1, enabled = true } });
      });
      Level.Play();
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

    // Inventory content

    static InventoryItemTabInfo Tab(string name, InventoryItem created, StateBool createdVar, params InventoryItem[] collection)
    {
      InventoryItemTabInfo tab = ScriptableObject.CreateInstance<InventoryItemTabInfo>();
      tab.name = name;
      tab.m_name = name;
      tab.m_tabIdStateVar = Level.Int(name + " id");
      tab.m_createdItem = created;
      tab.m_createdItemStateVar = createdVar;
      tab.m_ItemCollection = collection;
      tab.m_enablers = new StateBool[] { Level.Bool(name + " on") };
      tab.m_disablers = new StateBool[] { Level.Bool(name + " done") };
      return tab;
    }

    static Mode BarMode { get { return InventoryItemTabManager.GetInventoryMode(); } }
    static Vector3 Slot(int i) { return Level.Bar.m_inventoryItemSlots[i].transform.position; }
    static Vector3 CollectionSlot(int i) { return Level.Bar.m_itemCollectionSlots[i].transform.position; }

    // P4
    [Fact]
    public void P4_CollectItemsIntoTabs()
    {
      StateBool gotKey = Level.Bool("got key"), gotGem = Level.Bool("got gem"), madeAmulet = Level.Bool("made amulet");
      InventoryItem key = Level.Item("Key", false, gotKey), gem = Level.Item("Gem", false, gotGem), amulet = Level.Item("Amulet", true, madeAmulet);
      InventoryItemTabInfo task = Tab("Amulet Task", amulet, madeAmulet, key, gem);
      Level.Items(new[] { key, gem, amulet }, task);
      Level.FirstLevel(node =>
      {
        GameObject root = new GameObject("Room");
        MetaState meta = Level.Meta(root);
        GameObject chest = Level.Hotspot("Chest", new Vector3(-200f, 100f, 0f), root);
        chest.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, Level.Queue(chest, Level.Set(chest, task.m_enablers[0], gotKey)));
        GameObject vase = Level.Hotspot("Vase", new Vector3(200f, 100f, 0f), root);
        vase.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, Level.Queue(vase, Level.Set(vase, gotGem)));
      });
      Level.Play();

      // The chest gives the task and its first piece: the task's tab opens on its collection.
      Level.Click(new Vector3(-200f, 100f, 0f));
      Host.Frame();
      Assert.Equal(Mode.Collection, BarMode);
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
      Assert.Equal(Mode.Inventory, BarMode);
      Assert.Single(Level.Shown(amulet));
      Assert.Contains("Amulet Task done\tTrue", Level.SavedLines("vars"));
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P4_ACountPastTheDigitsShowsTheLastDigit()
    {
      StateInt coins = Level.Int("coins");
      InventoryItem purse = Level.Item("Coins", true);
      purse.m_intEnablers = new[] { coins };
      Level.Items(new[] { purse });
      Level.FirstLevel(node => { });
      Level.Play();

      coins.Value = 12;
      Host.RunSeconds(2f);
      Assert.Equal("Digit 9", Assert.Single(Level.Shown(purse)).m_numeratorSprite.GetSpriteUV().name);
      Assert.Empty(Host.Exceptions);
    }

    // P5
    [Fact]
    public void P5_UseItemFromBarOrPutBack()
    {
      StateBool gotCrowbar = Level.Bool("got crowbar"), usedCrowbar = Level.Bool("used crowbar"), gotRope = Level.Bool("got rope");
      StateBool crateOpen = Level.Bool("crate open");
      InventoryItem crowbar = Level.Item("Crowbar", true, gotCrowbar), rope = Level.Item("Rope", true, gotRope);
      crowbar.m_disablers = new StateBool[] { usedCrowbar };
      Level.Items(new[] { crowbar, rope });
      GameObject crate = null;
      Level.FirstLevel(node =>
      {
        GameObject root = new GameObject("Room");
        MetaState meta = Level.Meta(root, new StateVariableChecker(crateOpen));
        crate = Level.Hotspot("Crate", new Vector3(0f, 100f, 0f), root);
        crate.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, null, null);
        ItemClickLauncher use = crate.AddComponent<ItemClickLauncher>();
        use.m_item = crowbar;
        use.m_actionQueue = Level.Queue(crate, Level.Set(crate, usedCrowbar, crateOpen));
        use.m_info = new LinkedBool[] { new LinkedBool { val = true }, new LinkedBool { msiID = 1 } };
      });
      Level.Play();
      gotCrowbar.Value = true;
      gotRope.Value = true;
      Host.Frame();
      Assert.Equal(2, crate.layer);

      // Rope picked up and dropped on empty ground: it flies back to its slot.
      Level.Press(Slot(1));
      Assert.Equal(rope, InventoryItemTabManager.CurrentlySelectedItem);
      Assert.Equal(0, crate.layer);
      Assert.Empty(Level.Shown(rope));
      Level.Drag(Slot(1), new Vector3(300f, 100f, 0f));
      Assert.Null(InventoryItemTabManager.CurrentlySelectedItem);
      Assert.NotNull(GameObject.Find("Inventory Pickup Actor Rope"));
      Host.RunSeconds(1.5f);
      Assert.Null(GameObject.Find("Inventory Pickup Actor Rope"));
      Assert.Single(Level.Shown(rope));

      // Rope on the crate: the crate does not take it, and it goes back too.
      Level.Drag(Slot(1), new Vector3(0f, 100f, 0f));
      Assert.False(crateOpen.Value);
      Assert.NotNull(GameObject.Find("Inventory Pickup Actor Rope"));
      Host.RunSeconds(1.5f);

      // Crowbar on the crate: its queue runs and the crowbar is used up.
      Level.Press(Slot(0));
      Assert.Equal(crowbar, InventoryItemTabManager.CurrentlySelectedItem);
      Level.Drag(Slot(0), new Vector3(0f, 100f, 0f));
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
      InventoryItem[] tools = Array.ConvertAll(new[] { "Hammer", "Saw", "Nails", "Glue" }, n => Level.Item(n, true, Level.Bool("got " + n)));
      StateBool built = Level.Bool("built shed");
      tools[2].m_disablers = tools[3].m_disablers = new[] { built };
      InventoryItem feather = Level.Item("Feather", false, Level.Bool("got feather"));
      feather.m_availableInScene = "Garden";
      InventoryItemTabInfo birds = Tab("Birds", null, Level.Bool("made nest"), feather);
      InventoryItem worm = Level.Item("Worm", false, Level.Bool("got worm"));
      InventoryItemTabInfo fish = Tab("Fish", null, Level.Bool("made net"), worm);
      Level.Items(new[] { tools[0], tools[1], tools[2], tools[3], feather, worm }, birds, fish);
      Level.Play();
      foreach (InventoryItem tool in tools) tool.m_enablers[0].Value = true;
      birds.m_enablers[0].Value = true;
      fish.m_enablers[0].Value = true;
      Host.RunSeconds(1f);
      Assert.Equal(Mode.Collection, BarMode);

      // Back to the inventory: three of the four tools show; the arrow scrolls to the fourth.
      Level.Click("Inventory Button");
      Assert.Equal(Mode.Inventory, BarMode);
      Assert.Empty(Level.Shown(tools[3]));
      Level.Click("Scroll Right");
      Assert.Empty(Level.Shown(tools[0]));
      Assert.Equal(Slot(2).x, Level.Shown(tools[3])[0].transform.position.x);
      built.Value = true;                                  // one change uses up two tools: the other two move back to the first slots
      Host.Frame();
      Assert.Equal(Slot(0).x, Level.Shown(tools[0])[0].transform.position.x);
      Assert.Equal(Slot(1).x, Level.Shown(tools[1])[0].transform.position.x);

      // A task tab: the newer one (Fish) is in front; choosing Birds shows its collection.
      InventoryItemTab birdsTab = Array.Find((InventoryItemTab[])Object.FindObjectsOfType(typeof(InventoryItemTab)), t => t.TabInfo == birds);
      Assert.False(InventoryItemTabManager.IsSelectedItemTab(birdsTab));
      Host.RunSeconds(1f);
      Level.Click(birdsTab.transform.position);
      Assert.True(InventoryItemTabManager.IsSelectedItemTab(birdsTab));
      Assert.Equal(Mode.Collection, BarMode);
      Assert.Single(Level.Shown(feather));
      Assert.Empty(Level.Shown(worm));
      Assert.Empty(Level.Shown(tools[0]));

      // Asking about the feather, which is found in another scene, gets the bar's "elsewhere" answer.
      Level.Click(CollectionSlot(0));
      Host.Frame();
      Assert.True(PopupMessageDisplay.IsOpen);
      Assert.Contains("This is found somewhere else.", HostGui.Texts);

      // The tab in front (Fish) removed by the debug tab button: the other tab takes the selection.
      InventoryItemTab fishTab = Array.Find((InventoryItemTab[])Object.FindObjectsOfType(typeof(InventoryItemTab)), t => t.TabInfo == fish);
      InventoryItemTabManager.SetSelectedItemTab(fishTab);
      new GameObject("Remove Tab").AddComponent<RemoveItemTab>().OnInputDown();
      Host.Frame();
      Assert.True(InventoryItemTabManager.IsSelectedItemTab(birdsTab));
      Assert.Empty(Host.Exceptions);
    }

    // P7
    [Fact]
    public void P7_ReceiveItem()
    {
      StateBool gotLantern = Level.Bool("got lantern");
      InventoryItem lantern = Level.Item("Lantern", true, gotLantern);
      Level.Items(new[] { lantern });
      Level.FirstLevel(node => { });
      Level.Play();
      ItemPresentation window = (ItemPresentation)Object.FindObjectOfType(typeof(ItemPresentation));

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
      Assert.Equal(Slot(0).x, Level.Shown(lantern)[0].transform.position.x);

      // A parade pair with no state variable, its item not in the bar: the presentation still ends.
      InventoryItem map = Level.Item("Map", true, Level.Bool("got map"));
      ItemPresentation.DisplayHOItem(map, null);
      Host.RunSeconds(1f);
      Level.Click(new Vector3(300f, 200f, 0f));
      Host.RunSeconds(2f);
      Assert.False(ItemPresentation.IsRunning());
      Assert.Null(HybridInput.CurrentInterloper);
      Assert.False(InventoryItemTabManager.IsAnimating(map));
      Assert.Null(GameObject.Find("Inventory Pickup Actor Map"));
      Assert.Empty(Host.Exceptions);
    }

    // P8
    [Fact]
    public void P8_OpenAndCloseZoomup()
    {
      StateBool gotLetter = Level.Bool("got letter");
      Zoomup closeUp = null;
      GameObject letter = null;
      Level.FirstLevel(node =>
      {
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
      });
      Level.Play();
      Assert.False(letter.activeInHierarchy);

      Level.Click(Vector3.zero);
      Assert.Equal(closeUp, Zoomup.Current);
      Host.RunSeconds(closeUp.m_fadeTime + 0.1f);
      Assert.False(closeUp.Transitioning);
      Assert.Equal(8, letter.layer);
      Level.Click(new Vector3(200f, 0f, 0f));
      Assert.True(gotLetter.Value);

      // The HUD's back button closes the close-up.
      Level.Click("Back Button");
      Assert.Null(Zoomup.Current);
      Host.RunSeconds(closeUp.m_fadeTime + 0.1f);
      Assert.False(letter.activeInHierarchy);
      Assert.Empty(Host.Exceptions);
    }

    // P9
    [Fact]
    public void P9_WalkToSceneAndBack()
    {
      StateBool visitedHall = Level.Bool("visited Hall");
      Level.FirstLevel(node => Level.Exit("Hall", new Vector3(300f, 0f, 0f)));
      Level.Scene("Hall", node => node.m_backHotspot = Level.Exit(GameSetup.StartScene, new Vector3(0f, -200f, 0f)).collider);
      Level.Play();

      Level.Click(new Vector3(300f, 0f, 0f));
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.1f);
      Assert.Equal("Hall", Application.loadedLevelName);
      Assert.Equal("Hall", GameSetup.LocationVar.Value);
      Assert.True(visitedHall.Value);
      Assert.Equal(1f, Time.timeScale);

      // Back: the HUD's back button sends the click on to the node's back hotspot.
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.1f);
      Level.Click("Back Button");
      Host.RunSeconds(FullscreenFader.s_blackFadingTime + 0.1f);
      Assert.Equal(GameSetup.StartScene, Application.loadedLevelName);
      Assert.Equal(GameSetup.StartScene, GameSetup.LocationVar.Value);
      Assert.Contains("location\t" + GameSetup.StartScene, Level.SavedLines("vars"));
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
      // The start's map page and the shipped challenge map: the first level and Room1, a path each way.
      Level.Scene("Room1", node => { });
      Level.PlayInto("Room1");
      Level.Click("Map Button");
      Assert.True(Map.Open);
      Host.Frame();
      Assert.True(GameObject.Find(GameSetup.StartScene).collider.enabled);

      Level.Click(GameSetup.StartScene);
      Assert.False(Map.Open);
      Level.RunUntil(() => Application.loadedLevelName == GameSetup.StartScene && !FullscreenFader.Visible, 5f);
      Assert.Equal(GameSetup.StartScene, GameSetup.LocationVar.Value);
      Assert.Empty(Host.Exceptions);
    }

    /// <summary>The map's route is the shortest (A*), and a node behind a locked path stays off.</summary>
    [Fact]
    public void P10_MapRouteIsTheShortest()
    {
      string a = GameSetup.StartScene;
      string[] rooms = { a, "B", "C", "D", "E" };
      StateBool[] visited = Array.ConvertAll(new[] { "B", "C", "D", "E" }, room => Level.Bool("visited " + room));
      // A ring A-B-C-D with the short way A-D, and E behind a locked path from B; A is the first level.
      string nodes = MapNode(a, "x='0' y='0'", "B", "D") + MapNode("B", "x='0' y='0.3'", a, "C", "!E") + MapNode("C", "x='0.3' y='0.3'", "B", "D") +
        MapNode("D", "x='0.3' y='0'", "C", a) + MapNode("E", "x='0' y='0.6'", "B") + MapNode("EndGame", "x='0' y='0'");
      Host.RegisterAsset("ChallengeMap", new TextAsset(("<world><map>" + nodes + "</map></world>").Replace('\'', '"')));
      // The world's map page: a node button for each room.
      GameObject page = Host.MakePrefab(() =>
      {
        GameObject root = new GameObject("Map Page");
        Host.SetField(root.AddComponent<MapPage>(), "m_nodes", Array.ConvertAll(rooms, room =>
        {
          GameObject go = Level.Hotspot("Node " + room, new Vector3(-300f + 150f * Array.IndexOf(rooms, room), 200f, 0f), root);
          MapNodeButton button = go.AddComponent<MapNodeButton>();
          Host.SetField(button, "m_scenes", new string[] { room });
          Host.SetField(button, "m_detailSprite", go.AddComponent<Sprite>());
          foreach (string look in new[] { "m_availableTaskSpriteUV", "m_noAvailableTaskSpriteUV", "m_notAccessibleSpriteUV" })
            Host.SetField(button, look, GameSetup.UV(look));
          Host.SetField(button, "m_hoverSprites", new Renderer[0]);
          Host.SetField(button, "m_hoverTextSprites", new Renderer[0]);
          return button;
        }));
        return root;
      });
      Host.SetField(Level.Prefab<Map>("GameInitPrefabs/Map"), "m_mapPagePrefabs", new MapPage[] { page.GetComponent<MapPage>() });
      foreach (string room in rooms) Level.Scene(room, node => { });
      Level.Play();
      foreach (StateBool v in visited) v.Value = true;

      Level.Click("Map Button");
      Assert.True(Map.Open);
      Host.Frame();
      Dictionary<string, Collider> buttons = new Dictionary<string, Collider>();
      foreach (MapNodeButton button in Object.FindObjectsOfType(typeof(MapNodeButton)))
        buttons[button.GetRootSceneName()] = button.collider;
      Assert.False(buttons["E"].enabled);
      Assert.True(buttons["D"].enabled);

      // The way to D is the one step along A-D, not round the ring.
      Assert.True(Map.NodeAccessible("D"));
      Assert.Equal(new[] { a, "D" }, ChallengeMap.Pathfinder.Solution.ConvertAll(n => ((ChallengeMapNode)n).name));
    }

    // P14
    [Fact]
    public void P14_SkipCutscene()
    {
      StateBool sawEnding = Level.Bool("saw ending");
      StateBool cutscenePlaying = Level.Bool("cutscene playing");
      StateBool arrived = Level.Bool("arrived");
      ActionQueue cutscene = null;
      Level.FirstLevel(node =>
      {
        // The arrival cutscene, started by the node: a long wait, then the state it sets, saved.
        GameObject arrival = new GameObject("Arrival");
        Level.Meta(arrival);
        PromptableLauncher prompt = arrival.AddComponent<PromptableLauncher>();
        prompt.m_queues = new LaunchInfo[] { new LaunchInfo { actionQueue = Level.Queue(arrival, Level.Wait(arrival, 10f), Level.Set(arrival, arrived), arrival.AddComponent<SaveAction>()) } };
        node.m_firstResponder = prompt;

        GameObject go = new GameObject("Cutscene");
        cutscene = Level.Queue(go, Level.Set(go, cutscenePlaying), Level.Wait(go, 10f), Level.Add<ShowGUIAction>(go, a => a.m_showGUI = false), Level.Set(go, sawEnding));
      });
      GameObject skip = null;
      Level.Play();

      // Reached through Play: the arrival cutscene becomes skippable once the fade has let go of the lockout.
      skip = GameObject.Find("Skip Button");
      Assert.Equal(0, skip.layer);
      float arrivedAt = Time.time;
      Level.Click(skip.transform.position);
      Host.Frame();
      Assert.True(arrived.Value);
      Assert.Contains("arrived\tTrue", Level.SavedLines("vars"));
      Assert.Equal(2, skip.layer);
      Assert.True(Time.time < arrivedAt + 1f);

      cutscene.StartActionQueue();
      Host.RunSeconds(1f);
      Assert.True(cutscenePlaying.Value);
      Assert.Equal(0, skip.layer);

      Level.Click(skip.transform.position);
      Host.Frame();
      Assert.True(sawEnding.Value);
      Assert.False(GameGUIManager.Visible);
      Assert.Equal(2, skip.layer);
      Assert.True(Time.time < arrivedAt + 3f);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void SkipIsRefusedDuringLockout()
    {
      StateBool sawEnding = Level.Bool("saw ending");
      ActionQueue cutscene = null;
      Level.FirstLevel(node =>
      {
        GameObject go = new GameObject("Cutscene");
        cutscene = Level.Queue(go, Level.Wait(go, 2f), Level.Set(go, sawEnding));
      });
      Level.Play();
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
    /// <summary>One run of the game: the start, its first level, a level Room2, and the journal with a diary page.</summary>
    static void SaveGameRun(out StateBool doorOpen, out StateBool diaryFound)
    {
      doorOpen = Level.Bool("door open");
      diaryFound = Level.Bool("diary found");
      Book book = Level.Prefab<Book>("GameInitPrefabs/Journal");
      JournalPageData diary = new JournalPageData { m_name = "Diary", m_prefab = Host.MakePrefab(() => new GameObject("Diary Page")), m_var = diaryFound };
      book.m_journalPageData = new JournalPageData[] { book.m_journalPageData[0], diary };
      Level.FirstLevel(node => { });
      Level.Scene("Room2", node => { });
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
      SaveGameRun(out doorOpen, out diaryFound);
      Level.Play();
      doorOpen.Value = true;
      diaryFound.Value = true;
      DifficultyManager.SetAdvanced();
      Level.Click("Journal Button");   // the journal records the new page when it is opened
      Assert.True(Book.Open);
      Level.Click("Close Journal");
      int[] journal = JournalRecency();
      Assert.True(journal[1] >= 0);
      Node.LoadNode("Room2");   // arriving saves
      Host.Frame();

      // A new run of the game with the same save folder: the title takes the last profile, Play goes on.
      Application.Quit();
      Host.Frame();
      Host.Reset(m_dataPath);
      ProcessStatics.Restore();
      GameSetup.Register();
      SaveGameRun(out doorOpen, out diaryFound);
      GameSetup.Start();
      Host.RunSeconds(GameSetup.MenuDelay + 1f);
      Assert.Equal("Ann", ProfileManager.CurrentProfile.Name);
      Assert.Equal("Room2", GameSetup.LocationVar.Value);
      Level.Press("Play");
      Level.RunUntil(() => Application.loadedLevelName == "Room2", 5f);
      Assert.True(doorOpen.Value);
      Assert.True(diaryFound.Value);
      Assert.Equal(DifficultyType.Advanced, DifficultyManager.GetDifficulty());
      Assert.Equal(journal, JournalRecency());
      Assert.False(ProfileManager.CurrentProfile.Corrupted);
      Assert.Empty(Host.Exceptions);
    }
  }
}
