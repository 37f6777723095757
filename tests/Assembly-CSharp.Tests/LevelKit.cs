using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
  /// <summary>
  /// A level played on the Player's start (GameSetup: the title, the menus and the HUD its GameInitPrefabs hold).
  /// After GameSetup.Register(), a test makes its level's content - the objects, queues and state variables a level scene holds - puts the
  /// content in the first level scene (and scenes of its own), then Play() starts the game, creates a profile and
  /// plays into the first level through the menus. Input goes in as the player gives it, at world positions seen
  /// through the main camera.
  /// </summary>
  static class Level
  {
    // The game's content lists (held by the start's prefabs) -------------------------------------------------

    /// <summary>The component of a registered Resources prefab (e.g. "GameInitPrefabs/HUD"), to edit before Play.</summary>
    public static T Prefab<T>(string path) where T : Component
    {
      return ((Transform)Resources.Load(path)).gameObject.GetComponentsInChildren<T>(true)[0];
    }

    /// <summary>The level's state variables, added to the StateManager's list of all the game's variables.</summary>
    public static void Vars(params StateVariable[] vars)
    {
      StateManager state = Prefab<StateManager>("EngineTitleInitPrefabs/StateManager");
      List<StateVariable> all = new List<StateVariable>(state.m_allVars);
      all.AddRange(vars);
      state.m_allVars = all.ToArray();
    }

    public static T Var<T>(string name) where T : StateVariable
    {
      T v = ScriptableObject.CreateInstance<T>();
      v.name = name;
      Vars(v);
      return v;
    }

    public static StateBool Bool(string name) { return Var<StateBool>(name); }
    public static StateInt Int(string name) { return Var<StateInt>(name); }

    /// <summary>The level's items and task tabs, in the game's lists that the inventory bar reads.</summary>
    public static void Items(InventoryItem[] items, params InventoryItemTabInfo[] tabs)
    {
      InventoryItemTabManager bar = Prefab<InventoryItemTabManager>("GameInitPrefabs/Inventory");
      bar.m_itemList.m_inventoryItems = items;
      bar.m_tabList.m_inventoryItemTabs = tabs;
    }

    // Scenes -------------------------------------------------------------------------------------------------

    /// <summary>The first level (PlayButton's start scene): the start's Node and camera, and the content.</summary>
    public static void FirstLevel(Action<Node> content) { Scene(GameSetup.StartScene, content); }

    /// <summary>Another level scene: a game level's Node, the main camera and the content.</summary>
    public static void Scene(string name, Action<Node> content)
    {
      Host.RegisterScene(name, () =>
      {
        Node node = GameSetup.MakeLevelNode();
        GameSetup.MakeCamera();
        content(node);
      });
    }

    /// <summary>Starts the game, names the first profile, presses Play and Ok on the difficulty: the first level is in.</summary>
    public static void Play()
    {
      Boot();
      ToFirstLevel();
    }

    /// <summary>Starts the game and names the first profile: the main menu is up.</summary>
    public static void Boot()
    {
      GameSetup.Start();
      Host.RunSeconds(GameSetup.MenuDelay + 1f);
      HostInput.SetKeyboardText("Ann");
      HostInput.SubmitKeyboard();
      Host.RunSeconds(1f);
      Assert.Equal("main", SystemGUI.GetCurrentMode());
    }

    /// <summary>From the main menu: Play, Ok on the difficulty, until the first level is in and its fade is done.</summary>
    public static void ToFirstLevel()
    {
      Press("Play");
      Press("Ok");
      RunUntil(() => Application.loadedLevelName == GameSetup.StartScene && !FullscreenFader.Visible, 5f);
    }

    /// <summary>The first level with a way out to another level scene: Play, then (after the given settings) through that way out until the scene is in.</summary>
    public static void PlayInto(string scene, System.Action settings = null)
    {
      Vector3 exit = new Vector3(300f, 0f, 0f);
      FirstLevel(node => Exit(scene, exit));
      Play();
      if (settings != null) settings();
      Click(exit);
      RunUntil(() => Application.loadedLevelName == scene && !FullscreenFader.Visible, 5f);
    }

    /// <summary>Presses a menu control by its text and lets its fade finish.</summary>
    public static void Press(string text)
    {
      HostGui.Press(text);
      Host.RunSeconds(1f);
      Assert.False(HostGui.Pending, "nothing drawn as " + text + ":\n" + HostGui.Dump());
    }

    /// <summary>Runs frames until the condition holds, at most the given game time.</summary>
    public static void RunUntil(Func<bool> condition, float seconds)
    {
      for (float end = Time.time + seconds; !condition(); Host.Frame())
        Assert.True(Time.time < end, "timed out in " + Application.loadedLevelName + ":\n" + HostGui.Dump());
    }

    /// <summary>The lines of a file of the current profile.</summary>
    public static string[] SavedLines(string file)
    {
      string folder = (string)Host.GetField(ProfileManager.CurrentProfile, "Folder");
      return File.ReadAllLines(folder + file + ".txt");
    }

    // The HUD the start created ------------------------------------------------------------------------------

    /// <summary>Where a HUD object (or any object) of that name stands.</summary>
    public static Vector3 At(string name) { return GameObject.Find(name).transform.position; }

    public static InventoryItemTabManager Bar { get { return (InventoryItemTabManager)Object.FindObjectOfType(typeof(InventoryItemTabManager)); } }

    /// <summary>The item displays of the bar that show the item.</summary>
    public static List<InventoryDisplayItem> Shown(InventoryItem item)
    {
      List<InventoryDisplayItem> shown = new List<InventoryDisplayItem>();
      foreach (InventoryDisplayItem d in Object.FindObjectsOfType(typeof(InventoryDisplayItem)))
        if (d.Item == item && d.m_shown) shown.Add(d);
      return shown;
    }

    // Level content ------------------------------------------------------------------------------------------

    public static GameObject Child(GameObject parent, string name, params Type[] components)
    {
      GameObject go = new GameObject(name, components);
      if (parent != null) go.transform.parent = parent.transform;
      return go;
    }

    /// <summary>A clickable object: a box collider of that width (100 units unless given) around the position.</summary>
    public static GameObject Hotspot(string name, Vector3 position, GameObject parent = null, float size = 100f)
    {
      GameObject go = Child(parent, name);
      go.transform.position = position;
      go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1f);
      return go;
    }

    /// <summary>A sprite (its mesh and renderer with it) with no art, at its parent's place.</summary>
    public static Sprite Spr(string name, Transform parent = null)
    {
      Sprite sprite = new GameObject(name, typeof(Sprite)).GetComponent<Sprite>();
      sprite.transform.parent = parent;
      sprite.transform.localPosition = Vector3.zero;
      return sprite;
    }

    /// <summary>An inventory item, already made or made by its task, owned while its enablers hold.</summary>
    public static InventoryItem Item(string name, bool created, params StateBool[] enablers)
    {
      InventoryItem item = ScriptableObject.CreateInstance<InventoryItem>();
      item.name = name;
      item.m_name = name;
      item.m_isCreated = created;
      item.m_enablers = enablers;
      item.m_icon = GameSetup.UV(name);
      return item;
    }

    /// <summary>A MetaState whose state i (from 1) holds while the i-th check does.</summary>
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

    /// <summary>One launch per state of the meta state: the queue of that state (null: nothing).</summary>
    public static LaunchInfo[] Launch(MetaState meta, params ActionQueue[] perState) =>
      Array.ConvertAll(meta.States, st => new LaunchInfo { msiID = st.id, actionQueue = perState[st.id] });

    public static LinkedBool[] On() { return new LinkedBool[] { new LinkedBool { val = true } }; }

    /// <summary>A component added with its serialized fields set (before it wakes, as in a scene).</summary>
    public static T Add<T>(GameObject go, Action<T> set) where T : Component { T c = go.AddComponent<T>(); set(c); return c; }

    /// <summary>A component added with its serialized fields set by name: name, value, name, value ...</summary>
    public static T Add<T>(GameObject go, params object[] namesAndValues) where T : Component { return Fields(go.AddComponent<T>(), namesAndValues); }

    /// <summary>Sets serialized fields by name, as a scene load does: name, value, name, value ...</summary>
    public static T Fields<T>(T target, params object[] namesAndValues)
    {
      for (int i = 0; i + 1 < namesAndValues.Length; i += 2) Host.SetField(target, (string)namesAndValues[i], namesAndValues[i + 1]);
      return target;
    }

    public static ActionQueue Queue(GameObject go, params ActionQueueElement[] actions) => Add<ActionQueue>(go, q => q.m_actions = new List<ActionQueueElement>(actions));
    public static SetStateVarsAction Set(GameObject go, params StateVariable[] setTrue) => Add<SetStateVarsAction>(go, a => a.m_sets = Array.ConvertAll(setTrue, v => new StateVariableSetter(v)));
    public static WaitForSecondsAction Wait(GameObject go, float seconds) => Add<WaitForSecondsAction>(go, a => a.m_seconds = seconds);

    /// <summary>A queue on an object of its own: it sets the state true and counts its runs.</summary>
    public static ActionQueue CountingQueue(StateBool sets, StateInt runs)
    {
      GameObject go = new GameObject("Queue " + sets.name);
      return Queue(go, Set(go, sets, runs));
    }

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

    // Input --------------------------------------------------------------------------------------------------

    public static Vector3 ScreenOf(Vector3 world) { return Camera.main.WorldToScreenPoint(world); }

    /// <summary>One frame with the mouse at the world position, its button down or up.</summary>
    public static void Mouse(Vector3 world, bool down)
    {
      HostInput.SetMousePosition(ScreenOf(world));
      HostInput.SetMouseButton(0, down);
      Host.Frame();
    }

    public static void Press(Vector3 world) { Mouse(world, true); }
    public static void Release(Vector3 world) { Mouse(world, false); }
    public static void Click(Vector3 world) { Press(world); Release(world); }
    public static void Click(string name) { Click(At(name)); }

    /// <summary>Held down at one point, moved over in a few frames, let go at the other.</summary>
    public static void Drag(Vector3 from, Vector3 to)
    {
      Press(from);
      for (int i = 1; i <= 3; i++) Press(Vector3.Lerp(from, to, i / 3f));
      Release(to);
    }
  }

  /// <summary>
  /// A puzzle's completion as its level holds it: the complete state and the count of its completion queue's runs
  /// (level state variables: made after GameSetup.Register, before Play).
  /// </summary>
  class Completion
  {
    public readonly StateBool Done = Level.Bool("puzzle complete");
    public readonly StateInt Runs = Level.Int("completion runs");

    /// <summary>The completion queue: it sets Done and counts the run.</summary>
    public ActionQueue Queue() { return Level.CountingQueue(Done, Runs); }

    public T Completes<T>(T puzzle) where T : Puzzle
    {
      puzzle.m_actionQueueOnCompleted = Queue();
      return puzzle;
    }

    /// <summary>The completion queue ran once, and the puzzle no longer takes input.</summary>
    public void AssertCompletedOnce(Puzzle puzzle)
    {
      Host.RunFrames(5);
      Assert.True(Done.Value);
      Assert.Equal(1, Runs.Value);
      Assert.False(puzzle.Active);
      Assert.False(puzzle.CanBeActive);
      Assert.Empty(Host.Exceptions);
    }
  }
}
