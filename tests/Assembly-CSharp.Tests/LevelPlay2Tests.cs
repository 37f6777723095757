using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
  /// <summary>Scene parts shared by the level-play II tests (tasks, HO scenes, hints, dialog, journal, tutorial, collectables, state).</summary>
  static class Play2
  {
    public static T Var<T>(string name) where T : StateVariable
    {
      T v = ScriptableObject.CreateInstance<T>();
      v.name = name;
      return v;
    }

    /// <summary>A StateManager holding the given variables plus the profile's seed, location and true variables.</summary>
    public static StateManager State(params StateVariable[] vars)
    {
      StateManager sm = new GameObject("StateManager").AddComponent<StateManager>();
      sm.m_profileHOSeedVar = Var<StateInt>("ho seed");
      sm.m_trueVar = Var<StateBool>("true");
      sm.m_profileLocationVar = Var<StateString>("location");
      List<StateVariable> all = new List<StateVariable>(vars) { sm.m_profileHOSeedVar, sm.m_trueVar, sm.m_profileLocationVar };
      sm.m_allVars = all.ToArray();
      return sm;
    }

    public static GameObject Box(string name, Vector3 position, float size = 40f, Transform parent = null)
    {
      GameObject go = new GameObject(name);
      if (parent != null) go.transform.parent = parent;
      go.transform.position = position;
      go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1f);
      return go;
    }

    /// <summary>A press and release of the mouse at the screen point of a world position.</summary>
    public static void Click(Vector3 world)
    {
      HostInput.SetMousePosition(Camera.main.WorldToScreenPoint(world));
      HostInput.SetMouseButton(0, true);
      Host.Frame();
      HostInput.SetMouseButton(0, false);
      Host.Frame();
    }

    public static void Drag(Vector3 from, Vector3 to)
    {
      HostInput.SetMousePosition(Camera.main.WorldToScreenPoint(from));
      HostInput.SetMouseButton(0, true);
      Host.Frame();
      HostInput.SetMousePosition(Camera.main.WorldToScreenPoint(Vector3.Lerp(from, to, 0.5f)));
      Host.Frame();
      HostInput.SetMousePosition(Camera.main.WorldToScreenPoint(to));
      Host.Frame();
      HostInput.SetMouseButton(0, false);
      Host.Frame();
    }

    public static Animation Anim(GameObject go, params string[] clips)
    {
      Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
      a.playAutomatically = false;
      foreach (string c in clips) a.AddClip(new AnimationClip(c, 0.1f), c);
      if (clips.Length > 0) a.clip = a.GetClip(clips[0]);
      return a;
    }

    /// <summary>Difficulty defaults: hints recharge in 1 s, glints every 1 s, tutorials on.</summary>
    public static DifficultyManager Difficulty()
    {
      DifficultyManager d = new GameObject("Difficulty").AddComponent<DifficultyManager>();
      d.m_hintMin = d.m_glintMin = d.m_minigameMin = 0.5f;
      d.m_hintMax = d.m_glintMax = d.m_minigameMax = 60f;
      d.m_hintDefault = d.m_glintDefault = d.m_minigameDefault = 1f;
      d.m_tutorialsEnabledDefault = true;
      return d;
    }

    /// <summary>HintController (1 s recharge, quick meter moves), HintDisplay with its prefabs, and a hint button.</summary>
    public static GameObject Hints()
    {
      Difficulty();
      new GameObject("HintController").AddComponent<HintController>().m_transitionTime = 0.1f;
      HintDisplay display = new GameObject("HintDisplay").AddComponent<HintDisplay>();
      display.m_hintEffectSpawnPopsition = Child("Spawn", display.transform).transform;
      display.m_stepInterval = 0.5f;
      display.m_stepTransition = 0.2f;
      display.m_hintTarget = Host.MakePrefab(() =>
      {
        GameObject t = new GameObject("HintTarget", typeof(Animation));
        HintTarget target = t.AddComponent<HintTarget>();
        target.m_Rings = new ParticleEmitter[0];
        target.m_EffectTarget = Child("EffectTarget", t.transform);
        return t;
      });
      display.m_hintEffect = Host.MakePrefab(() => new GameObject("HintEffect", typeof(ParticleSystem), typeof(HintEffect)));
      display.m_glintEffect = Host.MakePrefab(() =>
      {
        GameObject g = new GameObject("Glint");
        ParticleSystem ps = g.AddComponent<ParticleSystem>();
        Host.SetField(ps, "m_loop", false);
        Host.SetField(ps, "m_duration", 0.5f);
        Host.SetField(ps, "m_startLifetime", 0.5f);
        return g;
      });
      GameObject button = Box("HintButton", new Vector3(450f, 330f, 0f), 60f);
      SimpleHintButton simple = button.AddComponent<SimpleHintButton>();
      Local3dText label = Child("Label", button.transform, typeof(MeshRenderer), typeof(TextMesh)).AddComponent<Local3dText>();
      label.m_textMesh = label.GetComponent<TextMesh>();
      Host.SetField(simple, "m_label", label);
      Host.SetField(simple, "m_emitter", new ParticleEmitter[0]);
      return button;
    }

    /// <summary>A MetaState whose state i (from 1) holds while the i-th bool is true (and all before it).</summary>
    public static MetaState Meta(GameObject go, params StateBool[] states)
    {
      MetaState ms = go.GetComponent<MetaState>() ?? go.AddComponent<MetaState>();
      MetaStateInfo[] infos = new MetaStateInfo[states.Length + 1];
      for (int i = 0; i < infos.Length; i++)
      {
        infos[i] = new MetaStateInfo(ms) { id = i, name = i == 0 ? "Default" : states[i - 1].name };
        if (i > 0) infos[i].checks = new[] { new StateVariableChecker(states[i - 1]) };
      }
      ms.States = infos;
      return ms;
    }

    /// <summary>A Hintable (with its MetaState) whose one active step points at itself.</summary>
    public static Hintable Hintable(string name, Vector3 position, Transform parent = null, HintType type = HintType.Standard)
    {
      GameObject go = new GameObject(name);
      Meta(go);
      if (parent != null) go.transform.parent = parent;
      go.transform.position = position;
      Hintable h = go.AddComponent<Hintable>();
      h.m_hintType = type;
      HintStep step = new HintStep { m_hintPositions = new[] { go.transform } };
      h.m_stateInfo = new[] { new HintableInfo { m_hintActive = true, m_hintSteps = new[] { step } } };
      return h;
    }

    /// <summary>Where the hint targets now shown stand.</summary>
    public static List<Vector3> HintTargets()
    {
      List<Vector3> list = new List<Vector3>();
      foreach (HintTarget t in Object.FindObjectsOfType(typeof(HintTarget))) list.Add(t.transform.position);
      return list;
    }

    public static AudioManager Audio()
    {
      GameObject go = new GameObject("AudioManager");
      AudioManager audio = go.AddComponent<AudioManager>();
      audio.m_BGMAudioSource = Child("BGM", go.transform, typeof(AudioSource)).GetComponent<AudioSource>();
      audio.m_AmbAudioSource = Child("Ambience", go.transform, typeof(AudioSource)).GetComponent<AudioSource>();
      audio.m_voiceAudioSource = Child("Voice", go.transform, typeof(AudioSource)).GetComponent<AudioSource>();
      return audio;
    }

    public static SubtitledAudio Subtitle(SubtitleType type, string speaker, params string[] texts)
    {
      SubtitledAudio sa = ScriptableObject.CreateInstance<SubtitledAudio>();
      sa.Type = type;
      sa.ShowBars = sa.HideBars = type == SubtitleType.Dialog;
      sa.lines = Array.ConvertAll(texts, t => new SubtitleLine { speaker = speaker, text = t });
      for (int i = 0; i < texts.Length; i++) { sa.lines[i].startTime = i; sa.lines[i].endTime = i + 1f; }
      return sa;
    }

    /// <summary>A queue of the given actions, all on one object.</summary>
    public static ActionQueue Queue(string name, params System.Func<GameObject, Action>[] actions)
    {
      GameObject go = new GameObject(name);
      ActionQueue q = go.AddComponent<ActionQueue>();
      foreach (System.Func<GameObject, Action> make in actions) q.m_actions.Add(make(go));
      return q;
    }

    public static System.Func<GameObject, Action> SetTrue(StateBool b)
    {
      return go =>
      {
        SetStateVarsAction a = go.AddComponent<SetStateVarsAction>();
        a.m_sets = new[] { new StateVariableSetter(b) { m_boolMode = SetBoolMode.SetTrue } };
        return a;
      };
    }

    /// <summary>A tutorial window prefab; closing it starts its own queue, which sets the next step.</summary>
    public static GameObject TutorialWindow(string name, StateBool next)
    {
      return Host.MakePrefab(() =>
      {
        GameObject w = new GameObject(name, typeof(MeshRenderer));
        ActionQueue onClose = w.AddComponent<ActionQueue>();
        onClose.m_actions.Add(SetTrue(next)(w));
        TutorialWindow window = w.AddComponent<TutorialWindow>();
        Host.SetField(window, "m_focusNames", new List<string>());
        window.DestroyAQ = onClose;
        w.AddComponent<TutorialDestroyer>();
        return w;
      });
    }

    /// <summary>A hotspot whose click runs the queue of the current state of its MetaState (null: nothing).</summary>
    public static GameObject Hotspot(string name, Vector3 position, StateBool[] states, params ActionQueue[] queues)
    {
      GameObject go = Box(name, position);
      Meta(go, states);
      ClickLauncher launcher = go.AddComponent<ClickLauncher>();
      launcher.m_queues = Array.ConvertAll(queues, q => new LaunchInfo { actionQueue = q });
      return go;
    }

    public static System.Func<GameObject, Action> Nav(string node, bool back)
    {
      return go =>
      {
        CollectableNavAction a = go.AddComponent<CollectableNavAction>();
        a.m_node = node;
        a.m_return = back;
        return a;
      };
    }

    public static GameObject Child(string name, Transform parent, params Type[] components)
    {
      GameObject go = new GameObject(name, components);
      go.transform.parent = parent;
      return go;
    }

    /// <summary>The popup that hands out items, and the inventory bar it flies them to.</summary>
    public static void Presentation(params InventoryItem[] items)
    {
      GameObject pres = new GameObject("ItemPresentation");
      ItemPresentation ip = pres.AddComponent<ItemPresentation>();
      ip.m_window = Child("Window", pres.transform, typeof(MeshRenderer));
      ip.m_itemStarBurst = Child("StarBurst", pres.transform, typeof(MeshRenderer));
      ip.m_activeItem = Child("Item", pres.transform, typeof(Sprite), typeof(SpriteAnimation)).GetComponent<Sprite>();
      ip.m_itemName = Child("Name", pres.transform, typeof(PixelCorrectSpriteText)).GetComponent<PixelCorrectSpriteText>();
      ip.m_altText = Child("Alt", pres.transform, typeof(PixelCorrectSpriteText)).GetComponent<PixelCorrectSpriteText>();
      ip.m_defaultAltText = ScriptableObject.CreateInstance<TaggedText>();
      ip.m_defaultAltText.text = "Got it";

      GameObject bar = new GameObject("Inventory");
      InventoryItemTabManager tabs = bar.AddComponent<InventoryItemTabManager>();
      tabs.m_inventoryItemSlots = new[] { Child("Slot", bar.transform) };
      tabs.m_itemCollectionSlots = new GameObject[0];
      tabs.m_inventoryBackground = Child("Background", bar.transform, typeof(MeshRenderer));
      tabs.m_inventoryScrollLeft = Child("Left", bar.transform, typeof(InventoryScrollButton)).GetComponent<InventoryScrollButton>();
      tabs.m_inventoryScrollRight = Child("Right", bar.transform, typeof(InventoryScrollButton)).GetComponent<InventoryScrollButton>();
      tabs.m_inventoryScrollLeft.m_sprite = tabs.m_inventoryScrollLeft.gameObject.AddComponent<Sprite>();
      tabs.m_inventoryScrollRight.m_sprite = tabs.m_inventoryScrollRight.gameObject.AddComponent<Sprite>();
      tabs.m_SEComplete = Var<StateBool>("se complete");
      tabs.m_itemAnimationParticle = Host.MakePrefab(() => new GameObject("Particle", typeof(ParticleEmitter)));
      tabs.m_itemDisplayPrefab = Host.MakePrefab(() =>
      {
        GameObject d = new GameObject("DisplayItem");
        InventoryDisplayItem idi = d.AddComponent<InventoryDisplayItem>();
        idi.m_icon = Child("Icon", d.transform, typeof(Sprite)).GetComponent<Sprite>();
        idi.m_numeratorSprite = Child("Num", d.transform, typeof(Sprite)).GetComponent<Sprite>();
        idi.m_denominatorSprite = Child("Den", d.transform, typeof(Sprite)).GetComponent<Sprite>();
        idi.m_separatorSprite = Child("Sep", d.transform, typeof(Sprite)).GetComponent<Sprite>();
        idi.m_quantitySpriteUVs = new SpriteUV[0];
        return d;
      }).GetComponent<InventoryDisplayItem>();
      tabs.m_itemList = ScriptableObject.CreateInstance<InventoryItemList>();
      tabs.m_itemList.m_inventoryItems = items;
    }

    /// <summary>An inventory item owned while the given bool is true.</summary>
    public static InventoryItem Item(string name, StateBool owned)
    {
      InventoryItem item = ScriptableObject.CreateInstance<InventoryItem>();
      item.name = name;
      item.m_name = name;
      item.m_isCreated = true;
      item.m_enablers = new[] { owned };
      return item;
    }

    public static HiddenObject HiddenObject(string name, string label, Vector3 position)
    {
      GameObject go = Box(name, position);
      HiddenObject ho = go.AddComponent<HiddenObject>();
      ho.m_name = label;
      Anim(go, "Found");
      return ho;
    }

    public static HiddenObjectScene HOScene(StateBoolArray found, params HiddenObject[] required)
    {
      GameObject go = new GameObject("HOScene");
      HiddenObjectScene scene = go.AddComponent<HiddenObjectScene>();
      GameObject list = Child("Labels", go.transform);
      HiddenObjectLabel[] labels = new HiddenObjectLabel[required.Length];
      Sprite[] strikes = new Sprite[required.Length];
      for (int i = 0; i < required.Length; i++)
      {
        labels[i] = Child("Label" + i, list.transform, typeof(HiddenObjectLabel)).GetComponent<HiddenObjectLabel>();
        strikes[i] = Child("Strike" + i, labels[i].transform, typeof(Sprite)).GetComponent<Sprite>();
      }
      HiddenObjectLabelList labelList = list.AddComponent<HiddenObjectLabelList>();
      Host.SetField(labelList, "m_labels", labels);
      Host.SetField(labelList, "m_strikeouts", strikes);
      scene.m_normalLabelList = labelList;
      scene.m_hidingAnimation = Anim(list, "Hide");
      scene.m_requiredObjects = required;
      scene.m_optionalObjects = new HiddenObject[0];
      scene.m_hoFindingSounds = new AudioClip[0];
      scene.m_objectsFoundVar = found;
      return scene;
    }

    public static string Saved(string dataPath, string file)
    {
      string[] found = Directory.GetFiles(dataPath, file, SearchOption.AllDirectories);
      return found.Length > 0 ? File.ReadAllText(found[0]) : string.Empty;
    }
  }

  public class LevelPlay2Tests : EngineTest
  {
    // P12 ------------------------------------------------------------------------------------

    [Fact]
    public void P12_HiddenObjectScene()
    {
      StateBoolArray found = Play2.Var<StateBoolArray>("ho found");
      StateBool reward = Play2.Var<StateBool>("got lantern"), done = Play2.Var<StateBool>("ho done");
      InventoryItem lantern = Play2.Item("Lantern", reward);
      HiddenObject key = null, cup = null;
      Transform listContent = null;
      Host.Build(() =>
      {
        GameObject backing = Play2.Box("ListBacking", new Vector3(0f, -300f, 0f), 100f);
        listContent = Play2.Child("Content", backing.transform).transform;
        HOListTouchScroller scroller = backing.AddComponent<HOListTouchScroller>();
        Host.SetField(scroller, "m_scrolled", listContent);
        Host.SetField(scroller, "m_moveThreshold", 5f);
        Host.SetField(scroller, "m_minimum", -60f);
        Play2.State(found, reward, done);
        SceneBase.MainCamera();
        new GameObject("Input", typeof(HybridInput));
        new GameObject("Fader", typeof(FullscreenFader), typeof(SkippableLockout));
        new GameObject("Hints", typeof(HintController));
        Play2.Difficulty();
        Play2.Box("Background", new Vector3(0f, 0f, 5f), 2000f).AddComponent<HiddenObjectClickAbsorber>();
        key = Play2.HiddenObject("Key", "HO_Key", new Vector3(-200f, 0f, 0f));
        cup = Play2.HiddenObject("Cup", "HO_Cup", new Vector3(200f, 0f, 0f));
        Play2.HOScene(found, key, cup);
        Play2.Presentation(lantern);
        ItemParade parade = new GameObject("Parade").AddComponent<ItemParade>();
        parade.m_items = new[] { new ItemParadePair { item = lantern, m_stateVariable = reward } };
        parade.m_setToTrueWhenDone = new[] { done };
        parade.m_children = new GameObject[0];
        parade.m_exitNode = "Room1";
      });
      ProfileManager.UseTestProfile();
      Host.RunFrames(2);

      Play2.Drag(new Vector3(0f, -300f, 0f), new Vector3(-100f, -300f, 0f));   // the small-screen list scrolls, clamped
      Assert.Equal(-60f, listContent.localPosition.x);
      Assert.Null(HybridInput.CurrentInterloper);

      Play2.Click(new Vector3(0f, 300f, 0f));             // a wrong click finds nothing
      Host.RunSeconds(0.5f);
      Assert.Equal(new[] { false, false }, found.Value);

      Play2.Click(key.transform.position);
      Host.RunSeconds(0.5f);
      Assert.Single(Array.FindAll(found.Value, f => f));
      Assert.Contains("ho found\t" + string.Join(" ", found.Value), Play2.Saved(m_dataPath, "vars.txt"));
      Host.RunSeconds(2f);
      Assert.False(key.gameObject.activeSelf);

      Play2.Click(cup.transform.position);
      Host.RunSeconds(1f);
      Assert.True(found.Value[0] && found.Value[1], string.Join("\n", Host.Log));
      Assert.IsType<ItemPresentation>(HybridInput.CurrentInterloper);
      Play2.Click(Vector3.zero);                           // take the reward
      Host.RunSeconds(5f);
      Assert.True(reward.Value);
      Assert.True(done.Value);
      Assert.Equal("Room1", Application.loadedLevelName);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P12_SavedFindsStayFoundOnReload()
    {
      StateBoolArray found = Play2.Var<StateBoolArray>("ho found");
      StateManager state = null;
      HiddenObject key = null, cup = null;
      Host.Build(() => { state = Play2.State(found); Object.DontDestroyOnLoad(state.gameObject); });
      Host.RegisterScene("HO1", () =>
      {
        SceneBase.MainCamera();
        new GameObject("Input", typeof(HybridInput));
        new GameObject("Lockout", typeof(SkippableLockout));
        key = Play2.HiddenObject("Key", "HO_Key", new Vector3(-200f, 0f, 0f));
        cup = Play2.HiddenObject("Cup", "HO_Cup", new Vector3(200f, 0f, 0f));
        Play2.HOScene(found, key, cup);
      });
      ProfileManager.UseTestProfile();
      state.m_profileHOSeedVar.Value = 7;
      Host.LoadFirstScene("HO1");
      Host.RunFrames(2);
      Play2.Click(key.transform.position);
      Host.RunSeconds(0.5f);
      bool[] saved = (bool[])found.Value.Clone();

      Application.LoadLevel("HO1");                         // back in the scene: the key stays found, the cup is still there
      Host.RunFrames(2);
      Assert.Equal(saved, found.Value);
      Assert.False(key.gameObject.activeSelf);
      Assert.True(cup.gameObject.activeSelf);
      Play2.Click(cup.transform.position);
      Host.RunSeconds(0.5f);
      Assert.Equal(new[] { true, true }, found.Value);
      Assert.Empty(Host.Exceptions);
    }

    // P13 ------------------------------------------------------------------------------------

    [Fact]
    public void P13_HintsAndGlints()
    {
      StateBool chestOpen = Play2.Var<StateBool>("chest open");
      StateBoolArray found = Play2.Var<StateBoolArray>("ho found");
      Vector3 button = new Vector3(450f, 330f, 0f), chest = new Vector3(100f, 50f, 0f), door = new Vector3(-300f, 0f, 0f), key = new Vector3(20f, -40f, 0f);
      Zoomup drawer = null;
      HiddenObject cup = null;
      Host.RegisterScene("Room1", () =>
      {
        Play2.State(chestOpen, Play2.Var<StateBool>("room1 done"), Play2.Var<StateBool>("room1 explored"));
        new GameObject("StaticInit").AddComponent<StaticInit>().m_challengeGraph = Resources.Load("ChallengeGraph") as TextAsset;
        SceneBase.MainCamera();
        new GameObject("Input", typeof(HybridInput));
        Play2.Hints();
        Play2.Hintable("chest", chest);
        Play2.Hintable("hintnav-Room2", door, null, HintType.Navigation);
        drawer = Play2.Child("Drawer", new GameObject("Zoomups").transform).AddComponent<Zoomup>();
        Play2.Hintable("key", key, drawer.transform);
      });
      Host.RegisterScene("HO1", () =>
      {
        Play2.State(found);
        SceneBase.MainCamera();
        new GameObject("Input", typeof(HybridInput));
        new GameObject("Lockout", typeof(SkippableLockout));
        Play2.Hints();
        cup = Play2.HiddenObject("Cup", "HO_Cup", new Vector3(-150f, 100f, 0f));
        Play2.HOScene(found, Play2.HiddenObject("Key", "HO_Key", key), cup);
      });
      Host.LoadFirstScene("Room1");
      ProfileManager.UseTestProfile();
      Host.RunFrames(2);

      Play2.Click(button);                                  // the meter is not full yet: no hint
      Assert.Empty(Play2.HintTargets());
      Host.RunSeconds(1.2f);                                // a passive glint on the chest, gone when its particles end
      ParticleSystem glint = Array.Find((ParticleSystem[])Object.FindObjectsOfType(typeof(ParticleSystem)), p => p.name.StartsWith("Glint"));
      Assert.Equal(new Vector3(chest.x, chest.y, -2490f), glint.transform.position);
      Host.RunSeconds(1f);
      Assert.True(glint == null);

      Assert.Equal(1f, HintController.ChargeProgress);
      Play2.Click(button);                                  // the hint shows the chest, the challenge of Room1
      Assert.Equal(new[] { new Vector3(chest.x, chest.y, -2490f) }, Play2.HintTargets());
      Host.RunSeconds(0.2f);
      Assert.True(HintController.ChargeProgress < 0.5f);

      chestOpen.Value = true;                               // done here: the hint shows the way on to Room2
      Host.RunSeconds(1.5f);
      Play2.Click(button);
      Assert.Contains(new Vector3(door.x, door.y, -2490f), Play2.HintTargets());

      drawer.Open();                                        // inside the close-up the hint shows its own challenge
      Host.RunSeconds(1.5f);
      Play2.Click(button);
      Assert.Contains(new Vector3(key.x, key.y, -2990f), Play2.HintTargets());

      Application.LoadLevel("HO1");                         // in a hidden-object scene, an unfound object
      Host.RunFrames(2);
      Play2.Click(key);
      Host.RunSeconds(1.5f);
      Play2.Click(button);
      Assert.Equal(new[] { new Vector3(cup.transform.position.x, cup.transform.position.y, -2490f) }, Play2.HintTargets());
      Assert.Empty(Host.Exceptions);
    }

    // P15 ------------------------------------------------------------------------------------

    [Fact]
    public void P15_DialogAndSubtitles()
    {
      StateBool after = Play2.Var<StateBool>("talked");
      TextMesh caption = null;
      SpriteText dialogText = null;
      GameObject dialog = null;
      ActionQueue queue = null;
      Host.Build(() =>
      {
        Play2.State(after);
        SceneBase.MainCamera();
        Play2.Audio();
        new GameObject("Input", typeof(HybridInput));
        new GameObject("Subtitles").AddComponent<Subtitles>().m_subtitleTransitionTime = 0.2f;
        GameObject overlay = new GameObject("HintOverlay");
        Play2.Anim(overlay, "Subtitle Up", "Subtitle Down");
        overlay.AddComponent<HintOverlay>().HintText = caption = Play2.Child("Text", overlay.transform, typeof(TextMesh)).GetComponent<TextMesh>();
        dialog = Play2.Box("CharacterDialog", Vector3.zero, 2000f);
        CharacterDialog cd = dialog.AddComponent<CharacterDialog>();
        cd.UpperBar = Play2.Child("Upper", dialog.transform, typeof(MeshRenderer));
        Play2.Anim(cd.UpperBar, "TopBarIn", "TopBarOut");
        cd.LowerBar = Play2.Child("Lower", dialog.transform, typeof(MeshRenderer));
        Play2.Anim(cd.LowerBar, "BottomBarIn", "BottomBarOut");
        cd.MovieBar = Play2.Child("MovieBar", dialog.transform, typeof(MeshRenderer));
        cd.Blur = Play2.Child("Blur", dialog.transform, typeof(MeshRenderer));
        Play2.Anim(cd.Blur, "FadeIn", "FadeOut");
        cd.BlurCam = Play2.Child("BlurCam", dialog.transform, typeof(Camera)).GetComponent<Camera>();
        cd.CharacterOne = Play2.Child("Left", dialog.transform);
        cd.CharacterTwo = Play2.Child("Right", dialog.transform);
        cd.CharacterList = new List<GameObject> { Host.MakePrefab(() => new GameObject("Ann", typeof(MeshRenderer))) };
        cd.TextSprite = dialogText = Play2.Child("Line", dialog.transform, typeof(SpriteText)).GetComponent<SpriteText>();
        cd.ClickText = Play2.Child("Click", dialog.transform, typeof(MeshRenderer));
        queue = Play2.Queue("Talk",
          go => { SubtitleAction a = go.AddComponent<SubtitleAction>(); a.m_subtitle = new[] { Play2.Subtitle(SubtitleType.Standard, "", "Sub_1", "Sub_2") }; return a; },
          go => { SubtitleAction a = go.AddComponent<SubtitleAction>(); a.m_subtitle = new[] { Play2.Subtitle(SubtitleType.Dialog, "Ann", "Ann_1", "Ann_2") }; return a; },
          Play2.SetTrue(after));
      });
      Host.RunFrames(1);
      queue.StartActionQueue();
      Host.RunSeconds(0.5f);                                // captions in time
      Assert.Equal("Sub_1", caption.text);
      Host.RunSeconds(1f);
      Assert.Equal("Sub_2", caption.text);
      Assert.True(Subtitles.IsPlaying);

      Host.RunSeconds(1.5f);                                // the dialog: bars, portrait, first line, waiting for a click
      Assert.Equal("Ann_1", dialogText.Text);
      Assert.NotNull(dialog.transform.Find("Right").Find("Ann(Clone)"));
      Host.RunSeconds(2f);
      Assert.Equal("Ann_1", dialogText.Text);
      Play2.Click(Vector3.zero);
      Host.RunSeconds(0.6f);
      Assert.Equal("Ann_2", dialogText.Text);
      Assert.False(after.Value);
      Play2.Click(Vector3.zero);                            // the last click closes it and the queue goes on
      Host.RunSeconds(1.5f);
      Assert.False(Subtitles.IsPlaying);
      Assert.False(CharacterDialog.Speaking());
      Assert.False(dialog.collider.enabled);
      Assert.True(after.Value);
      Assert.Empty(Host.Exceptions);
    }

    // P16 ------------------------------------------------------------------------------------

    [Fact]
    public void P16_Journal()
    {
      StateBool letter = Play2.Var<StateBool>("read letter");
      Transform items = null;
      GameObject left = null, right = null, journal = null;
      Host.Build(() =>
      {
        Play2.State(letter);
        SceneBase.MainCamera();
        new GameObject("Input", typeof(HybridInput));
        Play2.Box("BookButton", new Vector3(450f, -330f, 0f), 60f).AddComponent<Button3D>().gameObject.AddComponent<BookButton>();
        journal = new GameObject("Journal");
        Book book = Play2.Child("Journal Page Container", journal.transform).AddComponent<Book>();
        items = Play2.Child("Items", journal.transform).transform;
        book.m_journalItems = items.gameObject;
        book.m_pageTurnSound = new AudioClip[0];
        book.m_journalPageData = new[]
        {
          new JournalPageData { m_name = "Intro", m_prefab = Host.MakePrefab(() => new GameObject("IntroPage")) },
          new JournalPageData { m_name = "Letter", m_prefab = Host.MakePrefab(() => new GameObject("LetterPage")), m_var = letter },
        };
        left = Play2.Box("PageLeft", new Vector3(-300f, 0f, 0f), 60f, journal.transform);
        left.AddComponent<Sprite>();
        left.AddComponent<BookPageButton>().m_prevPage = true;
        right = Play2.Box("PageRight", new Vector3(300f, 0f, 0f), 60f, journal.transform);
        right.AddComponent<Sprite>();
        right.AddComponent<BookPageButton>();
        book.m_pageLeftButton = left.GetComponent<BookPageButton>();
        book.m_pageRightButton = right.GetComponent<BookPageButton>();
        Play2.Box("Close", new Vector3(300f, 300f, 0f), 60f, journal.transform).AddComponent<CloseBookButton>();
      });
      GameGUIManager.Interactive = true;
      ProfileManager.UseTestProfile();                      // a profile load closes the book
      Host.RunFrames(2);
      Assert.False(journal.activeSelf);

      Play2.Click(new Vector3(450f, -330f, 0f));            // the book opens at its only page
      Assert.True(journal.activeSelf);
      Assert.Equal("IntroPage(Clone)", items.GetChild(0).name);
      Assert.Equal(2, right.layer);
      Play2.Click(new Vector3(450f, -330f, 0f));
      Assert.False(journal.activeSelf);

      letter.Value = true;                                  // a new page arrives with state
      Play2.Click(new Vector3(450f, -330f, 0f));            // the book opens at the newest page
      Assert.True(Book.Open);
      Assert.Equal("LetterPage(Clone)", items.GetChild(items.childCount - 1).name);
      Assert.Equal(0, left.layer);
      Assert.Equal(2, right.layer);

      Play2.Click(left.transform.position);                 // turn back a page
      Host.Frame();
      Assert.Equal("IntroPage(Clone)", items.GetChild(items.childCount - 1).name);
      Assert.Equal(1, items.childCount);
      Assert.Equal(2, left.layer);
      Assert.Equal(0, right.layer);

      Play2.Click(new Vector3(300f, 300f, 0f));             // and close it
      Assert.False(Book.Open);
      Assert.False(journal.activeSelf);
      ProfileManager.CurrentProfile.Save();
      Assert.StartsWith("0\n1\n", Play2.Saved(m_dataPath, "journal.txt").Replace("\r", ""));
      Assert.Empty(Host.Exceptions);
    }

    // P17 ------------------------------------------------------------------------------------

    [Fact]
    public void P17_Tutorial()
    {
      StateBool step1 = Play2.Var<StateBool>("tut look"), step2 = Play2.Var<StateBool>("tut use"), step3 = Play2.Var<StateBool>("tut map");
      StateBool skipped = Play2.Var<StateBool>("tut map skipped");
      Host.Build(() =>
      {
        Play2.State(step1, step2, step3, skipped);
        SceneBase.MainCamera();
        Play2.Difficulty();
        new GameObject("Input", typeof(HybridInput));
        GameObject go = new GameObject("Tutorials");
        Play2.Meta(go, step1, step2, step3);
        TutorialSpawner spawner = go.AddComponent<TutorialSpawner>();
        TutorialSpawnerInfo map = new TutorialSpawnerInfo { m_objectToSpawn = Play2.TutorialWindow("MapWindow", skipped) };
        map.m_altAQ = Play2.Queue("SkipMap", Play2.SetTrue(skipped));
        spawner.m_stateInfo = new[]
        {
          new TutorialSpawnerInfo(),
          new TutorialSpawnerInfo { m_objectToSpawn = Play2.TutorialWindow("LookWindow", step2) },
          new TutorialSpawnerInfo { m_objectToSpawn = Play2.TutorialWindow("UseWindow", step3) },
          map,
        };
      });
      Host.RunFrames(2);
      Assert.Null(GameObject.Find("LookWindow(Clone)"));

      step1.Value = true;                                   // the window of the state appears
      Host.RunSeconds(1f);
      GameObject look = GameObject.Find("LookWindow(Clone)");
      Assert.Equal(0.5f, look.renderer.material.color.a, 3);

      Play2.Click(new Vector3(0f, 200f, 0f));               // a click moves it on to the next step
      Host.RunSeconds(1f);
      Assert.True(step2.Value);
      Assert.True(look == null);
      Assert.NotNull(GameObject.Find("UseWindow(Clone)"));

      DifficultyManager.s_tutorialsEnabled = false;         // tutorials switched off in the settings
      Play2.Click(new Vector3(0f, 200f, 0f));
      Host.RunSeconds(1f);
      Assert.True(step3.Value);
      Assert.Null(GameObject.Find("UseWindow(Clone)"));
      Assert.Null(GameObject.Find("MapWindow(Clone)"));     // the next window stays away, its skip queue runs
      Assert.True(skipped.Value);
      Assert.Empty(Host.Exceptions);
    }

    // P18 ------------------------------------------------------------------------------------

    [Fact]
    public void P18_Collectables()
    {
      StateBool egg1 = Play2.Var<StateBool>("egg 1"), egg2 = Play2.Var<StateBool>("egg 2"), se = Play2.Var<StateBool>("se complete");
      Vector3 egg = new Vector3(100f, 0f, 0f), gallery = new Vector3(-300f, 0f, 0f);
      CollectableController cc = null;
      Host.Build(() =>                                      // the game's init objects, kept across scenes
      {
        Object.DontDestroyOnLoad(Play2.State(egg1, egg2, se).gameObject);
        Object.DontDestroyOnLoad(new GameObject("Input", typeof(HybridInput)));
        Object.DontDestroyOnLoad(new GameObject("Fader", typeof(FullscreenFader), typeof(SkippableLockout)));
        Object.DontDestroyOnLoad(SceneBase.MainCamera().gameObject);
        GameObject go = new GameObject("Collectables");
        Object.DontDestroyOnLoad(go);
        cc = go.AddComponent<CollectableController>();
        cc.m_collectableEggsStateBools = new[] { egg1, egg2 };
        cc.m_collectableBeansStateBools = new StateBool[0];
        cc.m_SEComplete = se;
        cc.m_eggText = ScriptableObject.CreateInstance<TaggedText>();
        cc.m_eggText.text = "Egg_Found";
        cc.m_line = Play2.Child("Line", go.transform, typeof(PixelCorrectSpriteText)).GetComponent<PixelCorrectSpriteText>();
        cc.m_progress = Play2.Child("Progress", go.transform, typeof(PixelCorrectSpriteText)).GetComponent<PixelCorrectSpriteText>();
        cc.m_popup = Play2.Anim(go, "PopUpOut", "PopUpIn");
        cc.m_popupSounds = new AudioClip[0];
        cc.m_popupDelay = 0.2f;
      });
      Host.RegisterScene("Room1", () =>
      {
        new GameObject("Node", typeof(Node));
        Play2.Hotspot("Egg", egg, new[] { egg1 }, Play2.Queue("FindEgg", Play2.SetTrue(egg1)), null);
        Play2.Hotspot("Gallery", gallery, new StateBool[0], Play2.Queue("ToGallery", Play2.Nav("Collectable - Eggs", false)));
      });
      Host.RegisterScene("Collectable - Eggs", () =>
      {
        new GameObject("Node", typeof(Node));
        Play2.Hotspot("Back", gallery, new StateBool[0], Play2.Queue("Back", Play2.Nav("", true)));
      });
      Host.LoadFirstScene("Room1");
      Host.RunFrames(2);

      Play2.Click(egg);                                     // finding an egg counts it
      Host.Frame();
      Assert.True(egg1.Value);
      Assert.Equal("1/2", cc.m_progress.Text);
      Assert.Equal("Egg_Found", cc.m_line.Text);
      Assert.True(cc.m_popup.IsPlaying("PopUpOut"));
      Assert.Equal(2, GameObject.Find("Egg").layer);        // a found egg takes no more clicks
      Host.RunSeconds(1f);

      Play2.Click(gallery);                                 // the gallery opens
      Host.RunSeconds(1f);
      Assert.Equal("Collectable - Eggs", Application.loadedLevelName);
      Play2.Click(gallery);                                 // and returns to the scene we came from
      Host.RunSeconds(1f);
      Assert.Equal("Room1", Application.loadedLevelName);
      Assert.Equal("Room1", StateManager.CurrentLocationVar().Value);
      Assert.Empty(Host.Exceptions);
    }

    // P19 ------------------------------------------------------------------------------------

    [Fact]
    public void P19_WorldFollowsState()
    {
      HostPhysics.SetLayerName(10, "Clean");
      HostPhysics.SetLayerName(11, "Cursed");
      StateBool open = Play2.Var<StateBool>("door open"), lifted = Play2.Var<StateBool>("curse lifted");
      SpriteSequence swing = ScriptableObject.CreateInstance<SpriteSequence>();
      swing.sprites = new SpriteUV[] { ScriptableObject.CreateInstance<SpriteUV>() };
      swing.sprites[0].atlas = ScriptableObject.CreateInstance<Atlas>();
      AudioClip creak = new AudioClip("Creak", 0.2f), thud = new AudioClip("Thud", 0.2f);
      GameObject closed = null, opened = null, lever = null;
      SpriteAnimation leaf = null;
      Animation hinge = null;
      Cursed cursed = null;
      Host.Build(() =>
      {
        Play2.State(open, lifted);
        Play2.Audio();
        new GameObject("Fader", typeof(FullscreenFader), typeof(SkippableLockout));
        GameObject door = new GameObject("Door");
        Play2.Meta(door, open);
        closed = Play2.Child("Closed", door.transform, typeof(MeshRenderer));
        closed.AddComponent<Appearance>().m_vis = new[] { new AppearanceInfo(), new AppearanceInfo { enabled = false } };
        opened = Play2.Child("Opened", door.transform, typeof(MeshRenderer));
        opened.AddComponent<Appearance>().m_vis = new[] { new AppearanceInfo { enabled = false }, new AppearanceInfo() };
        leaf = Play2.Child("Leaf", door.transform, typeof(Sprite), typeof(SpriteAnimation)).GetComponent<SpriteAnimation>();
        SpriteSequenceController ssc = leaf.gameObject.AddComponent<SpriteSequenceController>();
        ssc.m_stateInfo = new[] { new SpriteSequenceControllerInfo { TotalSpriteSequences = 1 }, new SpriteSequenceControllerInfo { TotalSpriteSequences = 1 } };
        ssc.m_stateInfo[1].m_spriteSequences[0] = swing;
        GameObject hingeGo = Play2.Child("Hinge", door.transform);
        hinge = Play2.Anim(hingeGo, "Shut", "Open");
        hinge["Shut"].wrapMode = WrapMode.Loop;
        AnimationController ac = hingeGo.AddComponent<AnimationController>();
        ac.m_stateInfo = new[] { new AnimationControllerInfo { TotalAnimationSequences = 1 }, new AnimationControllerInfo { TotalAnimationSequences = 1 } };
        ac.m_stateInfo[0].m_animationName[0] = "Shut";
        ac.m_stateInfo[1].m_animationName[0] = "Open";
        SFXController sfx = Play2.Child("Sound", door.transform).AddComponent<SFXController>();
        sfx.audioType = AudioType.SFX;
        sfx.m_stateInfo = new[] { new SFXControllerInfo { TotalClips = 1 }, new SFXControllerInfo { TotalClips = 2 } };
        sfx.m_stateInfo[1].m_clips[0] = creak;
        sfx.m_stateInfo[1].m_clips[1] = thud;

        GameObject curse = new GameObject("Curse");
        Play2.Meta(curse, lifted);
        cursed = curse.AddComponent<Cursed>();
        cursed.m_stateInfo = new[] { new CursedInfo { m_isCursed = true }, new CursedInfo() };
        cursed.m_MaskCamera = Play2.Child("MaskCamera", curse.transform, typeof(Camera)).GetComponent<Camera>();
        cursed.m_CleanContainer = Play2.Child("Clean", curse.transform).transform;
        cursed.m_CursedContainer = Play2.Child("Cursed", curse.transform).transform;
        cursed.m_MaskPrefab = Host.MakePrefab(() =>
        {
          GameObject mask = new GameObject("Mask", typeof(CursedTransition));
          AnimationClip wipe = new AnimationClip("Wipe", 0.2f);
          wipe.AddEvent(new AnimationEvent { time = 0.2f, functionName = "Toggle" });
          mask.AddComponent<Animation>().AddClip(wipe, "Wipe");
          mask.animation.clip = wipe;
          return mask;
        });
        Camera cam = SceneBase.MainCamera();
        cam.gameObject.AddComponent<NodeCamera>();

        lever = new GameObject("Lever");
        lever.AddComponent<AnimEvents>();
        Animation pull = Play2.Anim(lever);
        AnimationClip pullClip = new AnimationClip("Pull", 0.3f);
        pullClip.AddEvent(new AnimationEvent { time = 0.1f, functionName = "SetStateBool", objectReferenceParameter = open, intParameter = 1 });
        pull.AddClip(pullClip, "Pull");
        AnimationClip leave = new AnimationClip("Leave", 0.3f);
        leave.AddEvent(new AnimationEvent { time = 0.2f, functionName = "WhiteOutToNode", stringParameter = "Room2" });
        pull.AddClip(leave, "Leave");
      });
      ProfileManager.UseTestProfile();
      Host.RunFrames(2);
      Assert.True(closed.renderer.enabled);                 // state 0: shut, cursed
      Assert.False(opened.renderer.enabled);
      Assert.True(hinge.IsPlaying("Shut"));
      Assert.Null(leaf.m_sequence);
      Assert.Equal(-1f, cursed.m_CursedContainer.position.z);

      lever.animation.Play("Pull");                         // an animation event changes state (and saves it)
      Host.RunSeconds(0.15f);
      Assert.True(open.Value);
      Assert.False(closed.renderer.enabled);                // and the world follows
      Assert.True(opened.renderer.enabled);
      Assert.True(hinge.IsPlaying("Open"));
      Assert.Same(swing, leaf.m_sequence);
      Assert.NotNull(GameObject.Find("AudioManager One-Shot: Creak"));
      Host.RunSeconds(0.3f);
      Assert.NotNull(GameObject.Find("AudioManager One-Shot: Thud"));
      Assert.Contains("door open\tTrue", Play2.Saved(m_dataPath, "vars.txt"));

      lifted.Value = true;                                  // the curse lifts through its mask transition
      Assert.NotNull(GameObject.Find("Mask(Clone)"));
      Host.RunSeconds(0.3f);
      Assert.Null(GameObject.Find("Mask(Clone)"));
      Assert.Equal(-1f, cursed.m_CleanContainer.position.z);
      Assert.Equal(0f, cursed.m_CursedContainer.position.z);

      lever.animation.Play("Leave");                        // an animation event takes us to another scene
      Host.RunSeconds(1.5f);
      Assert.Equal("Room2", Application.loadedLevelName);
      Assert.Empty(Host.Exceptions);
    }

    // P11 ------------------------------------------------------------------------------------

    [Fact]
    public void P11_TaskDisplayAndRoomBadge()
    {
      StateBool explored = Play2.Var<StateBool>("room1 explored"), chestOpen = Play2.Var<StateBool>("chest open");
      GameGUIManager.Visible = true;
      TextMesh text = null;
      Animation badge = null;
      Host.Build(() =>
      {
        Play2.State(explored, chestOpen);
        new GameObject("StaticInit").AddComponent<StaticInit>().m_challengeGraph = Resources.Load("ChallengeGraph") as TextAsset;
        GameObject display = new GameObject("Task", typeof(MeshRenderer));
        text = display.AddComponent<TextMesh>();
        TaskDisplay task = display.AddComponent<TaskDisplay>();
        task.m_text = text;
        task.m_fadeTime = 0.1f;
        GameObject badgeGo = new GameObject("Badge", typeof(MeshRenderer));
        badge = Play2.Anim(badgeGo, "BadgeIn");
        badgeGo.AddComponent<NodeCompleteBadge>();
        GameObject node = new GameObject("Node");
        node.AddComponent<Node>().m_titleInitOnly = true;
        node.AddComponent<NodeComplete>().m_checks = new[] { new StateVariableChecker(chestOpen) };
      });
      Host.RunFrames(3);
      Assert.Empty(Host.Exceptions);
      Assert.Equal("Task_ExploreRoom1", text.text);

      explored.Value = true;
      Host.RunFrames(2);
      Assert.Equal("Task_OpenChest", text.text);
      Assert.False(badge.isPlaying);
      Assert.Equal("OpenChest", ChallengeGraph.GetChallengeForLocation("Room1").Name);

      chestOpen.Value = true;
      Host.RunFrames(2);
      Assert.Equal("Task_TheEnd", text.text);
      Assert.True(badge.isPlaying);
      Assert.Null(ChallengeGraph.GetChallengeForLocation("Room1"));
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P11_ChallengeGraphStartsOnceWithTheMap()
    {
      StateBool explored = Play2.Var<StateBool>("room1 explored");
      TextAsset graph = Resources.Load("ChallengeGraph") as TextAsset;
      Host.Build(() =>
      {
        Play2.State(explored, Play2.Var<StateBool>("chest open"));
        new GameObject("StaticInit").AddComponent<StaticInit>().m_challengeGraph = graph;
      });
      explored.Value = true;
      Assert.Equal("OpenChest", ChallengeGraph.GetChallenge().Name);
      Host.Build(() => new GameObject("StaticInit").AddComponent<StaticInit>().m_challengeGraph = graph);   // the title again
      Assert.Equal("OpenChest", ChallengeGraph.GetChallenge().Name);
      Assert.Empty(Host.Exceptions);
    }
  }
}
