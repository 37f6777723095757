/*
 * Runs level-play scenarios end to end: the Play2 helpers build from plain GameObjects what a
 * level scene would carry (hidden objects and their scene, hintables, subtitles, a curse, tutorial
 * windows, state-driven hotspots), and each test registers them as scene builders through
 * Level.FirstLevel or Level.Scene before Level.Play or Level.PlayInto starts the game. The
 * builders run only when their scene loads, so tests declare locals as null, assign them inside
 * the lambdas and read them after Play; a reload runs the builder again and reassigns them. State
 * variables and prefab edits come before Play, because Level.Vars and Level.Prefab change the
 * registered prefabs rather than live objects. Afterwards a test sets state Values, clicks at
 * world positions, advances game time through Host and ends by asserting that Host.Exceptions is
 * empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
  /// <summary>Level content of the level-play II tests: hidden objects and their scene, hintables, subtitles, tutorial windows.</summary>
  static class Play2
  {
    /// <summary>
    /// Each clip is 0.1 s long and the first name becomes the default clip; with no names no clip
    /// is set, and the caller adds its own, as the dialog portrait test does with its 1 s "Talk"
    /// clip.
    /// </summary>
    public static Animation Anim(GameObject go, params string[] clips)
    {
      // An Animation already on the object is reused, so a second call adds its clips to the same
      // component rather than failing on a duplicate component.
      Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
      // Nothing plays on its own; a clip starts only when a controller, a state change or the test
      // plays it.
      a.playAutomatically = false;
      foreach (string c in clips) a.AddClip(new AnimationClip(c, 0.1f), c);
      if (clips.Length > 0) a.clip = a.GetClip(clips[0]);
      return a;
    }

    /// <summary>A check of each bool, for a MetaState whose state i (from 1) holds while the i-th bool is true.</summary>
    public static StateVariableChecker[] Checks(params StateBool[] states)
    {
      // Level.Meta adds one state per checker after Default, so the order of the bools fixes the
      // state ids: Checks(a, b, c) gives state 1 on a, state 2 on b and state 3 on c.
      return Array.ConvertAll(states, b => new StateVariableChecker(b));
    }

    /// <summary>A Hintable (with its MetaState) whose one active step points at itself.</summary>
    public static Hintable Hintable(string name, Vector3 position, GameObject parent = null, HintType type = HintType.Standard)
    {
      GameObject go = Level.Child(parent, name);
      // With no checks the MetaState has only its Default state (id 0), which is why m_stateInfo
      // below holds a single entry.
      Level.Meta(go);
      // The position is set after parenting, so it is a world position even under a parent such as
      // the drawer close-up in P13.
      go.transform.position = position;
      Hintable h = go.AddComponent<Hintable>();
      h.m_hintType = type;
      // The hint points at the hintable's own transform; P13 expects the target at the same x and
      // y, with z -2490 in a node and -2990 inside an open close-up.
      HintStep step = new HintStep { m_hintPositions = new[] { go.transform } };
      h.m_stateInfo = new[] { new HintableInfo { m_hintActive = true, m_hintSteps = new[] { step } } };
      return h;
    }

    /// <summary>Where the hint targets now shown stand.</summary>
    public static List<Vector3> HintTargets()
    {
      List<Vector3> list = new List<Vector3>();
      // The order is whatever FindObjectsOfType returns, so tests compare with Equal only when a
      // single target is expected and with Contains otherwise.
      foreach (HintTarget t in Object.FindObjectsOfType(typeof(HintTarget))) list.Add(t.transform.position);
      return list;
    }

    public static SubtitledAudio Subtitle(SubtitleType type, string speaker, params string[] texts)
    {
      // Built as a ScriptableObject in code, so it needs no asset and can be handed straight to a
      // SubtitleAction.
      SubtitledAudio sa = ScriptableObject.CreateInstance<SubtitledAudio>();
      sa.Type = type;
      // Only Dialog subtitles both show and hide the bars; Standard captions use neither.
      sa.ShowBars = sa.HideBars = type == SubtitleType.Dialog;
      sa.lines = Array.ConvertAll(texts, t => new SubtitleLine { speaker = speaker, text = t });
      // Line i runs from i to i + 1 seconds, so with two texts the first holds over 0 to 1 s and
      // the second over 1 to 2 s, which is what P15 reads at 0.5 s and 1.5 s.
      for (int i = 0; i < texts.Length; i++) { sa.lines[i].startTime = i; sa.lines[i].endTime = i + 1f; }
      return sa;
    }

    /// <summary>The scene's curse, cursed or clean by the state of its MetaState (state 1 while the bool holds), seen by the node camera.</summary>
    public static Cursed Curse(StateBool next, params bool[] cursedByState)
    {
      GameObject curse = new GameObject("Curse");
      // State 0 is Default and state 1 holds while next is true, so cursedByState is read as state
      // 0, then state 1: Curse(lifted, true, false) is cursed until lifted, while Curse(stirred,
      // true, true) stays cursed in both.
      Level.Meta(curse, Checks(next));
      Cursed cursed = curse.AddComponent<Cursed>();
      // One CursedInfo per flag, in state order; the caller passes one flag per state of the
      // MetaState above.
      cursed.m_stateInfo = Array.ConvertAll(cursedByState, c => new CursedInfo { m_isCursed = c });
      // The containers and mask camera are children of the curse root, so P19 can read their z
      // positions to see which side is in front.
      cursed.m_MaskCamera = Level.Child(curse, "MaskCamera", typeof(Camera)).GetComponent<Camera>();
      cursed.m_CleanContainer = Level.Child(curse, "Clean").transform;
      cursed.m_CursedContainer = Level.Child(curse, "Cursed").transform;
      // The mask prefab carries a CursedTransition and a 0.2 s "Wipe" clip whose event at its end
      // calls Toggle; P19 expects Mask(Clone) present at once after the state change and gone by
      // 0.3 s.
      cursed.m_MaskPrefab = Host.MakePrefab(() =>
      {
        GameObject mask = new GameObject("Mask", typeof(CursedTransition));
        AnimationClip wipe = new AnimationClip("Wipe", 0.2f);
        wipe.AddEvent(new AnimationEvent { time = 0.2f, functionName = "Toggle" });
        mask.AddComponent<Animation>().AddClip(wipe, "Wipe");
        mask.animation.clip = wipe;
        return mask;
      });
      // The camera is looked up by name, so Curse is called from inside a scene builder, after
      // Level.Scene has already run GameSetup.MakeCamera.
      GameObject.Find("Main Camera").AddComponent<NodeCamera>();
      return cursed;
    }

    /// <summary>A tutorial window prefab; closing it starts its own queue, which sets the next step.</summary>
    public static GameObject TutorialWindow(string name, StateBool next)
    {
      // Each call makes a separate prefab, so each tutorial step spawns its own window with its
      // own close queue.
      return Host.MakePrefab(() =>
      {
        GameObject w = new GameObject(name, typeof(MeshRenderer));
        // The close queue sits on the window object itself and sets next, which moves the
        // spawner's MetaState on: the look window sets step2, the use window step3.
        ActionQueue onClose = Level.Queue(w, Level.Set(w, next));
        TutorialWindow window = w.AddComponent<TutorialWindow>();
        // The field is set by name with an empty list, since a window made in code has no
        // serialized value for it.
        Host.SetField(window, "m_focusNames", new List<string>());
        // The MeshRenderer added above is what P17 reads to check the window's alpha.
        window.DestroyAQ = onClose;
        w.AddComponent<TutorialDestroyer>();
        return w;
      });
    }

    /// <summary>A hotspot whose click runs the queue its action makes (null: nothing), by the state of its MetaState.</summary>
    public static GameObject Hotspot(string name, Vector3 position, StateBool[] states, params Func<GameObject, ActionQueueElement>[] actions)
    {
      // The clickable box is 100 units wide, as Level.Hotspot makes it unless a size is given.
      GameObject go = Level.Hotspot(name, position);
      MetaState meta = Level.Meta(go, Checks(states));
      // Actions are indexed by state id through Level.Launch, so actions needs states.Length + 1
      // entries; fewer throw IndexOutOfRangeException, and a null entry gives a state in which a
      // click does nothing. P18's egg passes (set egg1, null): the click in state 0 sets egg1,
      // which moves it to state 1, where further clicks run nothing.
      go.AddComponent<ClickLauncher>().m_queues = Level.Launch(meta, Array.ConvertAll(actions, a => a == null ? null : Level.Queue(go, a(go))));
      return go;
    }

    /// <summary>
    /// A factory rather than a component, so Play2.Hotspot can add the action to the hotspot object
    /// it has just made.
    /// </summary>
    public static Func<GameObject, ActionQueueElement> Nav(string node, bool back)
    {
      // An empty node with back set is used by the gallery's Back hotspot, which P18 expects to
      // return to the scene it came from.
      return go => Level.Add<CollectableNavAction>(go, a => { a.m_node = node; a.m_return = back; });
    }

    public static HiddenObject HiddenObject(string name, string label, Vector3 position)
    {
      // A 100-unit box at the position, so clicks at the object's own position find it and a click
      // 100 or more units away does not.
      GameObject go = Level.Hotspot(name, position);
      HiddenObject ho = go.AddComponent<HiddenObject>();
      // m_name holds the label key, such as "HO_Key", not the object's name.
      ho.m_name = label;
      // The "Found" clip is the only clip here; P12 expects the object inactive some seconds after
      // its click.
      Anim(go, "Found");
      return ho;
    }

    public static HiddenObjectScene HOScene(StateBoolArray found, params HiddenObject[] required)
    {
      // The scene object stands alone at the root; it ties the labels, the required objects and
      // the found variable together.
      GameObject go = new GameObject("HOScene");
      HiddenObjectScene scene = go.AddComponent<HiddenObjectScene>();
      GameObject list = Level.Child(go, "Labels");
      HiddenObjectLabel[] labels = new HiddenObjectLabel[required.Length];
      Sprite[] strikes = new Sprite[required.Length];
      // Labels and strike sprites are index-aligned with required: label i and strike i belong to
      // required[i].
      for (int i = 0; i < required.Length; i++)
      {
        labels[i] = Level.Child(list, "Label" + i, typeof(HiddenObjectLabel)).GetComponent<HiddenObjectLabel>();
        strikes[i] = Level.Child(labels[i].gameObject, "Strike" + i, typeof(Sprite)).GetComponent<Sprite>();
      }
      HiddenObjectLabelList labelList = list.AddComponent<HiddenObjectLabelList>();
      // The label list's arrays are private serialized fields, so they are set by name as a scene
      // load would set them.
      Host.SetField(labelList, "m_labels", labels);
      Host.SetField(labelList, "m_strikeouts", strikes);
      scene.m_normalLabelList = labelList;
      scene.m_hidingAnimation = Anim(list, "Hide");
      scene.m_requiredObjects = required;
      // Empty arrays rather than null for the optional objects and sounds, so code that walks them
      // sees nothing to do.
      scene.m_optionalObjects = new HiddenObject[0];
      scene.m_hoFindingSounds = new AudioClip[0];
      // The StateBoolArray holds one flag per required object in the same order; P12 expects
      // {false, false} before any find.
      scene.m_objectsFoundVar = found;
      return scene;
    }
  }

  /// <summary>
  /// Level play II: each test makes the content a level scene would hold (hidden objects, hintables, queues,
  /// tutorials, collectables), plays into it from the start (Level.Play) and clicks through HybridInput at screen
  /// positions, on the HUD the start created.
  /// </summary>
  public class LevelPlay2Tests : EngineTest
  {
    /// <summary>
    /// xUnit makes a new instance for each fact, so registration runs afresh before every test's
    /// variables and scenes are made.
    /// </summary>
    public LevelPlay2Tests() { GameSetup.Register(); }

    // P12 ------------------------------------------------------------------------------------

    [Fact]
    public void P12_HiddenObjectScene()
    {
      // Made before Play, as every state variable here is, since Level.Vars adds it to the
      // StateManager prefab's list.
      StateBoolArray found = Level.Var<StateBoolArray>("ho found");
      StateBool reward = Level.Bool("got lantern"), done = Level.Bool("ho done");
      // The lantern is already made and owned while reward holds, so setting reward is what gives
      // it.
      InventoryItem lantern = Level.Item("Lantern", true, reward);
      Level.Items(new[] { lantern });
      HiddenObject key = null, cup = null;
      Transform listContent = null;
      Level.FirstLevel(node =>
      {
        // The list backing sits at y -200, below the hidden objects, and gets its own scroller.
        GameObject backing = Level.Hotspot("List Backing", new Vector3(0f, -200f, 0f));
        listContent = Level.Child(backing, "Content").transform;
        HOListTouchScroller scroller = backing.AddComponent<HOListTouchScroller>();
        Host.SetField(scroller, "m_scrolled", listContent);
        // A drag must move more than 5 units before it scrolls, and the scroll stops at -60.
        Host.SetField(scroller, "m_moveThreshold", 5f);
        Host.SetField(scroller, "m_minimum", -60f);
        // The 2000-unit background at z 5 lies behind the hidden objects and catches clicks that
        // hit nothing else.
        GameObject background = Level.Hotspot("Background", new Vector3(0f, 0f, 5f));
        background.GetComponent<BoxCollider>().size = new Vector3(2000f, 2000f, 1f);
        background.AddComponent<HiddenObjectClickAbsorber>();
        key = Play2.HiddenObject("Key", "HO_Key", new Vector3(-200f, 0f, 0f));
        cup = Play2.HiddenObject("Cup", "HO_Cup", new Vector3(200f, 0f, 0f));
        Play2.HOScene(found, key, cup);
        ItemParade parade = new GameObject("Parade").AddComponent<ItemParade>();
        parade.m_items = new[] { new ItemParadePair { item = lantern, m_stateVariable = reward } };
        parade.m_setToTrueWhenDone = new[] { done };
        parade.m_children = new GameObject[0];
        // After the parade the game goes to Room1, which is why an empty Room1 scene is registered
        // below.
        parade.m_exitNode = "Room1";
      });
      Level.Scene("Room1", node => { });
      Level.Play();

      // The drag moves x from 0 to -100 in three steps of about -33.3, well past the 5-unit
      // threshold, and the -60 minimum stops it.
      Level.Drag(new Vector3(0f, -200f, 0f), new Vector3(-100f, -200f, 0f));   // the small-screen list scrolls, clamped
      Assert.Equal(-60f, listContent.localPosition.x);
      Assert.Null(HybridInput.CurrentInterloper);

      // (0, 300) lies outside both 100-unit objects at x -200 and 200, so only the background's
      // absorber is hit.
      Level.Click(new Vector3(0f, 300f, 0f));              // a wrong click finds nothing
      Host.RunSeconds(0.5f);
      Assert.Equal(new[] { false, false }, found.Value);

      Level.Click(key.transform.position);
      Host.RunSeconds(0.5f);
      Assert.Single(Array.FindAll(found.Value, f => f));
      // The saved line is the name, a tab and the flags joined by spaces; with the key found first
      // this reads "ho found\tTrue False".
      Assert.Contains("ho found\t" + string.Join(" ", found.Value), Level.SavedLines("vars"));
      Host.RunSeconds(2f);
      Assert.False(key.gameObject.activeSelf);

      Level.Click(cup.transform.position);
      Host.RunSeconds(1f);
      // The log is the assertion message, so a failure shows what ran.
      Assert.True(found.Value[0] && found.Value[1], string.Join("\n", Host.Log));
      // With both objects found the reward presentation holds input, and the next click goes to
      // it.
      Assert.IsType<ItemPresentation>(HybridInput.CurrentInterloper);
      Level.Click(Vector3.zero);                           // take the reward
      // Enough game time for the parade to end, set done and load Room1.
      Host.RunSeconds(5f);
      Assert.True(reward.Value);
      Assert.True(done.Value);
      Assert.Equal("Room1", Application.loadedLevelName);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P12_SavedFindsStayFoundOnReload()
    {
      // This test needs no reward or parade, only the found flags and the scene.
      StateBoolArray found = Level.Var<StateBoolArray>("ho found");
      HiddenObject key = null, cup = null;
      Level.Scene("HO1", node =>
      {
        key = Play2.HiddenObject("Key", "HO_Key", new Vector3(-200f, 0f, 0f));
        cup = Play2.HiddenObject("Cup", "HO_Cup", new Vector3(200f, 0f, 0f));
        Play2.HOScene(found, key, cup);
      });
      // The settings step runs after Play and before the exit is clicked, so the seed is in place
      // when HO1 loads.
      Level.PlayInto("HO1", () => GameSetup.HOSeedVar.Value = 7);
      Level.Click(key.transform.position);
      Host.RunSeconds(0.5f);
      // A copy is kept, so the later check compares with the values as they were and not with an
      // array that may change.
      bool[] saved = (bool[])found.Value.Clone();

      // Loading HO1 again runs its builder again, which reassigns key and cup to the new objects,
      // so the checks below read the reloaded ones.
      Node.LoadNode("HO1");                                 // back in the scene: the key stays found, the cup is still there
      Host.RunFrames(2);
      Assert.Equal(saved, found.Value);
      Assert.False(key.gameObject.activeSelf);
      Assert.True(cup.gameObject.activeSelf);
      Level.Click(cup.transform.position);
      Host.RunSeconds(0.5f);
      Assert.Equal(new[] { true, true }, found.Value);
      Assert.Empty(Host.Exceptions);
    }

    // P13 ------------------------------------------------------------------------------------

    static ParticleSystem Glint()
    {
      // Found by the "Glint" name prefix; Array.Find returns null when there is none, which
      // RunUntil polls for.
      return Array.Find((ParticleSystem[])Object.FindObjectsOfType(typeof(ParticleSystem)), p => p.name.StartsWith("Glint"));
    }

    [Fact]
    public void P13_HintsAndGlints()
    {
      // Index 1 is the chest variable, as P11 also uses it.
      StateBool chestOpen = GameSetup.ChallengeVars[1];
      // Made only so the variable is in the state list; the returned variable is not kept.
      Level.Bool("room1 done");
      StateBoolArray found = Level.Var<StateBoolArray>("ho found");
      Vector3 chest = new Vector3(100f, 50f, 0f), door = new Vector3(-300f, 0f, 0f), key = new Vector3(20f, -40f, 0f);
      Zoomup drawer = null;
      HiddenObject cup = null;
      // Room1 of the shipped challenge map (Resources/ChallengeMap): the chest, the way on to Room2, the drawer close-up.
      Level.Scene("Room1", node =>
      {
        Play2.Hintable("chest", chest);
        Play2.Hintable("hintnav-Room2", door, null, HintType.Navigation);
        // The drawer close-up is a child of a "Zoomups" root, and the key hintable goes under it.
        drawer = Level.Child(new GameObject("Zoomups"), "Drawer").AddComponent<Zoomup>();
        Play2.Hintable("key", key, drawer.gameObject);
      });
      Level.Scene("HO1", node =>
      {
        cup = Play2.HiddenObject("Cup", "HO_Cup", new Vector3(-150f, 100f, 0f));
        // HO1's key stands at the same position used for the key hintable, so a later click there
        // finds it.
        Play2.HOScene(found, Play2.HiddenObject("Key", "HO_Key", key), cup);
      });
      // A custom difficulty, as the settings' sliders set it: hints recharge and glints come at their quickest.
      Level.PlayInto("Room1", () =>
      {
        // The x of each range is taken as the quickest setting, as the code comment above
        // describes.
        DifficultyManager.s_hintRecharge = DifficultyManager.s_hintRange.x;
        DifficultyManager.s_glintDelay = DifficultyManager.s_glintRange.x;
      });
      Vector3 button = Level.At("Hint Button");
      // The margin lets the meter both drain and refill before the next press.
      float recharge = DifficultyManager.s_hintRecharge + 1.5f;   // the meter drains, then refills

      Level.Click(button);                                  // the meter is not full yet: no hint
      Assert.Empty(Play2.HintTargets());
      // The wait is capped at 1.1 times the glint delay, so a glint that comes late fails the
      // test.
      Level.RunUntil(() => Glint() != null, 1.1f * DifficultyManager.s_glintDelay);   // a passive glint on the chest, gone when its particles end
      ParticleSystem glint = Glint();
      Assert.Equal(new Vector3(chest.x, chest.y, -2490f), glint.transform.position);
      Host.RunSeconds(1f);
      // glint == null relies on UnityEngine.Object's equality, which treats a destroyed object as
      // null; the C# reference itself is not null.
      Assert.True(glint == null);

      Host.RunSeconds(recharge);
      // A full meter is 1; the hint button only shows a hint at that value.
      Assert.Equal(1f, HintController.ChargeProgress);
      Level.Click(button);                                  // the hint shows the chest, the challenge of Room1
      Assert.Equal(new[] { new Vector3(chest.x, chest.y, -2490f) }, Play2.HintTargets());
      Host.RunSeconds(0.6f);                                // the meter drains over the controller's transition (1 s)
      // 0.6 s into the 1 s transition the charge is expected to be below 0.5.
      Assert.True(HintController.ChargeProgress < 0.5f);

      chestOpen.Value = true;                               // done here: the hint shows the way on to Room2
      Host.RunSeconds(recharge);
      Level.Click(button);
      // Contains, not Equal: once the chest is open more than one target may be shown.
      Assert.Contains(new Vector3(door.x, door.y, -2490f), Play2.HintTargets());

      drawer.Open();                                        // inside the close-up the hint shows its own challenge
      Host.RunSeconds(recharge);
      Level.Click(button);
      // Inside the open close-up the expected z is -2990, not -2490.
      Assert.Contains(new Vector3(key.x, key.y, -2990f), Play2.HintTargets());

      Node.LoadNode("HO1");                                 // in a hidden-object scene, an unfound object
      Host.RunFrames(2);
      // Clicking the key finds it, so only the cup is left to hint.
      Level.Click(key);
      Host.RunSeconds(recharge);
      Level.Click(button);
      // Exactly one target, at the cup's x and y.
      Assert.Equal(new[] { new Vector3(cup.transform.position.x, cup.transform.position.y, -2490f) }, Play2.HintTargets());
      Assert.Empty(Host.Exceptions);
    }

    // P15 ------------------------------------------------------------------------------------

    [Fact]
    public void P15_DialogAndSubtitles()
    {
      // The flag is set by the queue's last action, so it tells when both subtitles have finished.
      StateBool after = Level.Bool("talked");
      // A portrait prefab is added to the CharacterDialog prefab before Play, so the dialog can
      // show it as a clone under its second character slot.
      Level.Prefab<CharacterDialog>("GameInitPrefabs/CharacterDialog").CharacterList.Add(Host.MakePrefab(() => new GameObject("Ann", typeof(MeshRenderer))));
      ActionQueue queue = null;
      Level.FirstLevel(node =>
      {
        GameObject talk = new GameObject("Talk");
        // The standard caption runs first, then the dialog, then the flag is set; each action
        // waits for the one before it.
        queue = Level.Queue(talk,
          Level.Add<SubtitleAction>(talk, a => a.m_subtitle = new[] { Play2.Subtitle(SubtitleType.Standard, "", "Sub_1", "Sub_2") }),
          Level.Add<SubtitleAction>(talk, a => a.m_subtitle = new[] { Play2.Subtitle(SubtitleType.Dialog, "Ann", "Ann_1", "Ann_2") }),
          Level.Set(talk, after));
      });
      Level.Play();
      // The caption is read from the HintOverlay's text and the dialog line from the
      // CharacterDialog's sprite text.
      TextMesh caption = ((HintOverlay)Object.FindObjectOfType(typeof(HintOverlay))).HintText;
      CharacterDialog cd = (CharacterDialog)Object.FindObjectOfType(typeof(CharacterDialog));
      GameObject dialog = cd.gameObject;
      SpriteText dialogText = cd.TextSprite;

      queue.StartActionQueue();
      // 0.5 s falls inside the first caption's 0 to 1 s window.
      Host.RunSeconds(0.5f);                                // captions in time
      Assert.Equal("Sub_1", caption.text);
      Host.RunSeconds(1f);
      Assert.Equal("Sub_2", caption.text);
      Assert.True(Subtitles.IsPlaying);

      Host.RunSeconds(1.5f);                                // the dialog: bars, portrait, first line, waiting for a click
      Assert.Equal("Ann_1", dialogText.Text);
      Assert.NotNull(cd.CharacterTwo.transform.Find("Ann(Clone)"));
      // The first dialog line stays past its 1 s end time, since the dialog waits for a click.
      Host.RunSeconds(2f);
      Assert.Equal("Ann_1", dialogText.Text);
      Level.Click(Vector3.zero);
      Host.RunSeconds(0.6f);
      Assert.Equal("Ann_2", dialogText.Text);
      // The queue is still held by the open dialog, so the flag is not set yet.
      Assert.False(after.Value);
      Level.Click(Vector3.zero);                            // the last click closes it and the queue goes on
      Host.RunSeconds(1.5f);
      Assert.False(Subtitles.IsPlaying);
      Assert.False(CharacterDialog.Speaking());
      // The dialog's collider is turned off once it closes, so it stops taking clicks.
      Assert.False(dialog.collider.enabled);
      Assert.True(after.Value);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P15_VoicedDialogHalvesTheMusicOnceAndASkipClosesIt()
    {
      StateBool after = Level.Bool("talked");
      Level.Prefab<CharacterDialog>("GameInitPrefabs/CharacterDialog").CharacterList.Add(Host.MakePrefab(() => new GameObject("Ann", typeof(MeshRenderer))));
      SubtitledAudio talk = Play2.Subtitle(SubtitleType.Dialog, "Ann", "Ann_1", "Ann_2", "Ann_3");
      // Each line gets a 0.5 s clip, so every line is voiced.
      foreach (SubtitleLine line in talk.lines) line.Clip = new AudioClip(line.text, 0.5f);
      ActionQueue cutscene = null;
      Level.FirstLevel(node =>
      {
        GameObject go = new GameObject("Cutscene");
        // The 0.1 s wait means the dialog starts a little after the queue does.
        cutscene = Level.Queue(go, Level.Wait(go, 0.1f), Level.Add<SubtitleAction>(go, a => a.m_subtitle = new[] { talk }), Level.Set(go, after));
      });
      Level.Play();
      CharacterDialog cd = (CharacterDialog)Object.FindObjectOfType(typeof(CharacterDialog));
      // The music volume before any voiced line, as the baseline for both checks below.
      float music = AudioManager.BGMVolume;

      cutscene.StartActionQueue();
      Host.RunSeconds(1.5f);
      Assert.Equal("Ann_1", cd.TextSprite.Text);
      Level.Click(Vector3.zero);
      Host.RunSeconds(0.6f);
      Assert.Equal("Ann_2", cd.TextSprite.Text);
      // With a baseline of 1 this expects 0.5 after the second voiced line, not 0.25; the check is
      // to three decimals.
      Assert.Equal(music * 0.5f, AudioManager.BGMVolume, 3);  // half while a line is voiced, not less with each line

      SkipManager.TriggerSkip();                            // the skip halts the dialog; its next click closes it and the cutscene ends
      Level.Click(Vector3.zero);
      Host.RunSeconds(1.5f);
      Assert.False(CharacterDialog.Speaking());
      Assert.False(cd.collider.enabled);
      Assert.True(after.Value);
      // After the dialog closes the volume is back at the baseline.
      Assert.Equal(music, AudioManager.BGMVolume, 3);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P15_ALineStartedAsTheLastOneStopsTalkingKeepsTheTalkLooping()
    {
      Level.Prefab<CharacterDialog>("GameInitPrefabs/CharacterDialog").CharacterList.Add(Host.MakePrefab(() =>
      {
        GameObject ann = new GameObject("Ann", typeof(MeshRenderer));
        Animation mouth = Play2.Anim(ann);
        // A 1 s "Talk" clip on the portrait is the talking animation the controller plays.
        mouth.AddClip(new AnimationClip("Talk", 1f), "Talk");
        mouth.clip = mouth.GetClip("Talk");
        Level.Add<DialogCharacterController>(ann, c => { c.Talk = mouth; c.Talk_Name = "Talk"; });
        return ann;
      }));
      SubtitledAudio talk = Play2.Subtitle(SubtitleType.Dialog, "Ann", "Ann_1", "Ann_2");
      // The first line is voiced for 1 s and the second for 3 s, so the second line starts while
      // the first line's talk cycle is ending.
      talk.lines[0].Clip = new AudioClip("Ann_1", 1f);
      talk.lines[1].Clip = new AudioClip("Ann_2", 3f);
      ActionQueue cutscene = null;
      Level.FirstLevel(node =>
      {
        GameObject go = new GameObject("Cutscene");
        cutscene = Level.Queue(go, Level.Add<SubtitleAction>(go, a => a.m_subtitle = new[] { talk }));
      });
      Level.Play();
      CharacterDialog cd = (CharacterDialog)Object.FindObjectOfType(typeof(CharacterDialog));

      cutscene.StartActionQueue();
      // Waits for the first line rather than a fixed time, since the dialog's start delay is not
      // set here.
      Level.RunUntil(() => cd.TextSprite.Text == "Ann_1", 3f);
      // The portrait is the clone of the prefab under the dialog's second character slot.
      Animation portrait = cd.CharacterTwo.transform.Find("Ann(Clone)").animation;
      Host.RunSeconds(0.7f);                                // the first line has stopped talking; its last cycle runs out
      Level.Click(Vector3.zero);
      Host.RunSeconds(0.8f);
      Assert.Equal("Ann_2", cd.TextSprite.Text);
      // The portrait still plays after the second line has started, so the talk keeps looping.
      Assert.True(portrait.isPlaying);
      Assert.Empty(Host.Exceptions);
    }

    // P16 ------------------------------------------------------------------------------------

    [Fact]
    public void P16_Journal()
    {
      StateBool letter = Level.Bool("read letter");
      // The Journal prefab's page list is edited before Play.
      Book pages = Level.Prefab<Book>("GameInitPrefabs/Journal");
      JournalPageData letterPage = new JournalPageData { m_name = "Letter", m_prefab = Host.MakePrefab(() => new GameObject("Letter Page")), m_var = letter };
      // The prefab's first page is kept and the letter page, tied to the letter flag, is added
      // after it.
      pages.m_journalPageData = new[] { pages.m_journalPageData[0], letterPage };
      Level.FirstLevel(node => { });
      Level.Play();                                         // a profile load closes the book
      // The book is reached through Book.InstanceTransform, and its root object is what opens and
      // closes.
      Book book = Book.InstanceTransform.GetComponent<Book>();
      GameObject journal = book.transform.root.gameObject, left = book.m_pageLeftButton.gameObject, right = book.m_pageRightButton.gameObject;
      Transform items = book.m_journalItems.transform;
      Assert.False(journal.activeSelf);

      Level.Click("Journal Button");                        // the book opens at its only page
      Assert.True(journal.activeSelf);
      Assert.Equal("Arrival Page(Clone)", items.GetChild(0).name);
      // Layer 2 is Unity's built-in Ignore Raycast layer, so a button there takes no clicks; with
      // one page the right button is off.
      Assert.Equal(2, right.layer);
      Level.Click("Journal Button");
      Assert.False(journal.activeSelf);

      letter.Value = true;                                  // a new page arrives with state
      Level.Click("Journal Button");                        // the book opens at the newest page
      Assert.True(Book.Open);
      // The newest page is the last child of the items container.
      Assert.Equal("Letter Page(Clone)", items.GetChild(items.childCount - 1).name);
      // On the newest page the left button is clickable (layer 0) and the right one is not.
      Assert.Equal(0, left.layer);
      Assert.Equal(2, right.layer);

      Level.Click(left.transform.position);                 // turn back a page
      Host.Frame();
      Assert.Equal("Arrival Page(Clone)", items.GetChild(items.childCount - 1).name);
      // After turning back only one page object is left in the container.
      Assert.Equal(1, items.childCount);
      Assert.Equal(2, left.layer);
      Assert.Equal(0, right.layer);

      Level.Click("Close Journal");                         // and close it
      Assert.False(Book.Open);
      Assert.False(journal.activeSelf);
      ProfileManager.CurrentProfile.Save();
      // The range takes the file's first two lines; the save is called first so the file is
      // current.
      Assert.Equal(new[] { "0", "1" }, Level.SavedLines("journal")[0..2]);
      Assert.Empty(Host.Exceptions);
    }

    // P17 ------------------------------------------------------------------------------------

    [Fact]
    public void P17_Tutorial()
    {
      // Three step flags give the spawner's states 1 to 3 through Checks, in that order.
      StateBool step1 = Level.Bool("tut look"), step2 = Level.Bool("tut use"), step3 = Level.Bool("tut map");
      StateBool skipped = Level.Bool("tut map skipped");
      Level.FirstLevel(node =>
      {
        GameObject go = new GameObject("Tutorials");
        Level.Meta(go, Play2.Checks(step1, step2, step3));
        TutorialSpawner spawner = go.AddComponent<TutorialSpawner>();
        // The map window's own close queue sets skipped, and so does the alternate queue set on
        // the same info.
        TutorialSpawnerInfo map = new TutorialSpawnerInfo { m_objectToSpawn = Play2.TutorialWindow("MapWindow", skipped) };
        GameObject skipMap = new GameObject("SkipMap");
        map.m_altAQ = Level.Queue(skipMap, Level.Set(skipMap, skipped));
        // Entry 0 is empty for the Default state, so nothing spawns before step1 is set.
        spawner.m_stateInfo = new[]
        {
          new TutorialSpawnerInfo(),
          new TutorialSpawnerInfo { m_objectToSpawn = Play2.TutorialWindow("LookWindow", step2) },
          new TutorialSpawnerInfo { m_objectToSpawn = Play2.TutorialWindow("UseWindow", step3) },
          map,
        };
      });
      Level.Play();
      Assert.Null(GameObject.Find("LookWindow(Clone)"));

      step1.Value = true;                                   // the window of the state appears
      Host.RunSeconds(1f);
      GameObject look = GameObject.Find("LookWindow(Clone)");
      // A new window is expected half transparent, to three decimals.
      Assert.Equal(0.5f, look.renderer.material.color.a, 3);

      // No hotspot stands at (0, 200) in this scene, so the click goes to the open window.
      Level.Click(new Vector3(0f, 200f, 0f));               // a click moves it on to the next step
      Host.RunSeconds(1f);
      Assert.True(step2.Value);
      Assert.True(look == null);
      Assert.NotNull(GameObject.Find("UseWindow(Clone)"));

      // With tutorials off the next click still closes the use window and sets step3, but the map
      // window is not spawned and its alternate queue runs instead.
      DifficultyManager.s_tutorialsEnabled = false;         // tutorials switched off in the settings
      Level.Click(new Vector3(0f, 200f, 0f));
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
      StateBool egg1 = Level.Bool("egg 1"), egg2 = Level.Bool("egg 2");
      // Two egg flags on the Collectables prefab, so one found egg reads "1/2".
      Level.Prefab<CollectableController>("GameInitPrefabs/Collectables").m_collectableEggsStateBools = new[] { egg1, egg2 };
      Vector3 egg = new Vector3(100f, 0f, 0f), gallery = new Vector3(-300f, 0f, 0f);
      Level.FirstLevel(node =>
      {
        // The egg's second state has no queue, so it can be collected only once.
        Play2.Hotspot("Egg", egg, new[] { egg1 }, go => Level.Set(go, egg1), null);
        Play2.Hotspot("Gallery", gallery, new StateBool[0], Play2.Nav("Collectable - Eggs", false));
      });
      // Back stands where Gallery stood, so the same click point works in both scenes.
      Level.Scene("Collectable - Eggs", node => Play2.Hotspot("Back", gallery, new StateBool[0], Play2.Nav("", true)));
      Level.Play();
      CollectableController cc = (CollectableController)Object.FindObjectOfType(typeof(CollectableController));

      Level.Click(egg);                                     // finding an egg counts it
      Host.Frame();
      Assert.True(egg1.Value);
      Assert.Equal("1/2", cc.m_progress.Text);
      Assert.Equal("You found an egg!", cc.m_line.Text);
      Assert.True(cc.m_popup.IsPlaying("PopUpOut"));
      // Layer 2 is Ignore Raycast, so the found egg no longer takes clicks.
      Assert.Equal(2, GameObject.Find("Egg").layer);        // a found egg takes no more clicks
      Host.RunSeconds(1f);

      Level.Click(gallery);                                 // the gallery opens
      Host.RunSeconds(1f);
      Assert.Equal("Collectable - Eggs", Application.loadedLevelName);
      Level.Click(gallery);                                 // and returns to the scene we came from
      Host.RunSeconds(1f);
      Assert.Equal(GameSetup.StartScene, Application.loadedLevelName);
      // The saved location is the first level again, not the gallery scene.
      Assert.Equal(GameSetup.StartScene, StateManager.CurrentLocationVar().Value);
      Assert.Empty(Host.Exceptions);
    }

    // P19 ------------------------------------------------------------------------------------

    [Fact]
    public void P19_WorldFollowsState()
    {
      StateBool open = Level.Bool("door open"), lifted = Level.Bool("curse lifted");
      SpriteSequence swing = ScriptableObject.CreateInstance<SpriteSequence>();
      // A single empty sprite with an empty atlas makes a sequence that can be assigned without
      // any art.
      swing.sprites = new SpriteUV[] { ScriptableObject.CreateInstance<SpriteUV>() };
      swing.sprites[0].atlas = ScriptableObject.CreateInstance<Atlas>();
      AudioClip creak = new AudioClip("Creak", 0.2f), thud = new AudioClip("Thud", 0.2f);
      GameObject closed = null, opened = null, lever = null;
      SpriteAnimation leaf = null;
      Animation hinge = null;
      Cursed cursed = null;
      Level.FirstLevel(node =>
      {
        GameObject door = new GameObject("Door");
        Level.Meta(door, Play2.Checks(open));
        closed = Level.Child(door, "Closed", typeof(MeshRenderer));
        // Closed is shown in state 0 and hidden in state 1; Opened, below, is the reverse.
        closed.AddComponent<Appearance>().m_vis = new[] { new AppearanceInfo(), new AppearanceInfo { enabled = false } };
        opened = Level.Child(door, "Opened", typeof(MeshRenderer));
        opened.AddComponent<Appearance>().m_vis = new[] { new AppearanceInfo { enabled = false }, new AppearanceInfo() };
        leaf = Level.Child(door, "Leaf", typeof(Sprite), typeof(SpriteAnimation)).GetComponent<SpriteAnimation>();
        SpriteSequenceController ssc = leaf.gameObject.AddComponent<SpriteSequenceController>();
        // State 0 has no sequence set, so the leaf shows none until the door opens; state 1 plays
        // swing.
        ssc.m_stateInfo = new[] { new SpriteSequenceControllerInfo { TotalSpriteSequences = 1 }, new SpriteSequenceControllerInfo { TotalSpriteSequences = 1 } };
        ssc.m_stateInfo[1].m_spriteSequences[0] = swing;
        GameObject hingeGo = Level.Child(door, "Hinge");
        hinge = Play2.Anim(hingeGo, "Shut", "Open");
        // The shut animation loops, so it is still playing when the test checks it after Play.
        hinge["Shut"].wrapMode = WrapMode.Loop;
        AnimationController ac = hingeGo.AddComponent<AnimationController>();
        ac.m_stateInfo = new[] { new AnimationControllerInfo { TotalAnimationSequences = 1 }, new AnimationControllerInfo { TotalAnimationSequences = 1 } };
        ac.m_stateInfo[0].m_animationName[0] = "Shut";
        ac.m_stateInfo[1].m_animationName[0] = "Open";
        SFXController sfx = Level.Child(door, "Sound").AddComponent<SFXController>();
        sfx.audioType = AudioType.SFX;
        // State 1 plays creak and then thud; creak is 0.2 s, so thud is checked after a further
        // 0.3 s.
        sfx.m_stateInfo = new[] { new SFXControllerInfo { TotalClips = 1 }, new SFXControllerInfo { TotalClips = 2 } };
        sfx.m_stateInfo[1].m_clips[0] = creak;
        sfx.m_stateInfo[1].m_clips[1] = thud;

        // Cursed in state 0 and clean once lifted is set.
        cursed = Play2.Curse(lifted, true, false);

        lever = new GameObject("Lever");
        lever.AddComponent<AnimEvents>();
        Animation pull = Play2.Anim(lever);
        AnimationClip pullClip = new AnimationClip("Pull", 0.3f);
        // At 0.1 s into the 0.3 s "Pull" clip the event passes open as its object and 1 as its
        // int, and the test expects open to become true.
        pullClip.AddEvent(new AnimationEvent { time = 0.1f, functionName = "SetStateBool", objectReferenceParameter = open, intParameter = 1 });
        pull.AddClip(pullClip, "Pull");
        AnimationClip leave = new AnimationClip("Leave", 0.3f);
        // At 0.2 s into "Leave" the event names Room2, which the test expects to load within 1.5
        // s.
        leave.AddEvent(new AnimationEvent { time = 0.2f, functionName = "WhiteOutToNode", stringParameter = "Room2" });
        pull.AddClip(leave, "Leave");
      });
      Level.Scene("Room2", node => { });
      Level.Play();
      Assert.True(closed.renderer.enabled);                 // state 0: shut, cursed
      Assert.False(opened.renderer.enabled);
      Assert.True(hinge.IsPlaying("Shut"));
      Assert.Null(leaf.m_sequence);
      Assert.Equal(-1f, cursed.m_CursedContainer.position.z);
      // Both layers are turned into bit masks, so the culling mask can be checked for just those
      // two bits whatever else the camera sees.
      int cleanLayer = 1 << LayerMask.NameToLayer("Clean"), cursedLayer = 1 << LayerMask.NameToLayer("Cursed");
      Assert.Equal(cursedLayer, Camera.main.cullingMask & (cleanLayer | cursedLayer));   // the view shows the cursed layer

      lever.animation.Play("Pull");                         // an animation event changes state (and saves it)
      // 0.15 s is past the 0.1 s event in the pull clip.
      Host.RunSeconds(0.15f);
      Assert.True(open.Value);
      Assert.False(closed.renderer.enabled);                // and the world follows
      Assert.True(opened.renderer.enabled);
      Assert.True(hinge.IsPlaying("Open"));
      Assert.Same(swing, leaf.m_sequence);
      Assert.NotNull(GameObject.Find("AudioManager One-Shot: Creak"));
      Host.RunSeconds(0.3f);
      Assert.NotNull(GameObject.Find("AudioManager One-Shot: Thud"));
      // The new value is saved at once, so the vars file already holds it.
      Assert.Contains("door open\tTrue", Level.SavedLines("vars"));

      lifted.Value = true;                                  // the curse lifts through its mask transition
      Assert.NotNull(GameObject.Find("Mask(Clone)"));
      Host.RunSeconds(0.3f);
      Assert.Null(GameObject.Find("Mask(Clone)"));
      Assert.Equal(-1f, cursed.m_CleanContainer.position.z);
      Assert.Equal(0f, cursed.m_CursedContainer.position.z);
      Assert.Equal(cleanLayer, Camera.main.cullingMask & (cleanLayer | cursedLayer));

      lever.animation.Play("Leave");                        // an animation event takes us to another scene
      Host.RunSeconds(1.5f);
      Assert.Equal("Room2", Application.loadedLevelName);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P19_AStateChangePlaysEachAmbienceAndMusicClipInTurn()
    {
      StateBool storm = Level.Bool("storm");
      // Each clip is 2 s long, so the second clip of each pair is expected about 2 s after the
      // first.
      AudioClip[] amb = { new AudioClip("Wind", 2f), new AudioClip("Rain", 2f) }, bgm = { new AudioClip("Drums", 2f), new AudioClip("Horns", 2f) };
      Level.FirstLevel(node =>
      {
        GameObject sky = new GameObject("Sky");
        Level.Meta(sky, Play2.Checks(storm));
        foreach (AudioClip[] clips in new[] { amb, bgm })
        {
          // One controller for ambience and one for music, each named after its first clip.
          SFXController sfx = Level.Child(sky, clips[0].name).AddComponent<SFXController>();
          // The array reference decides the type: amb gives AMB, bgm gives BGM.
          sfx.audioType = clips == amb ? AudioType.AMB : AudioType.BGM;
          sfx.m_stateInfo = new[] { new SFXControllerInfo { TotalClips = 1 }, new SFXControllerInfo { TotalClips = 2 } };
          sfx.m_stateInfo[1].m_clips[0] = clips[0];
          sfx.m_stateInfo[1].m_clips[1] = clips[1];
        }
      });
      Level.Play();

      storm.Value = true;
      Host.RunSeconds(1f);
      Assert.Same(amb[0], AudioManager.AmbClip);
      Assert.Same(bgm[0], AudioManager.BGMClip);
      // 3 s after the change, past the first 2 s clips, the second clip of each pair is expected.
      Host.RunSeconds(2f);
      Assert.Same(amb[1], AudioManager.AmbClip);
      Assert.Same(bgm[1], AudioManager.BGMClip);
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P19_AStateChangeThatKeepsTheCurseKeepsTheCursedLook()
    {
      StateBool stirred = Level.Bool("curse stirred");
      // Both states are cursed, so the state change keeps the curse.
      Level.FirstLevel(node => Play2.Curse(stirred, true, true));
      Level.Play();
      int cleanLayer = 1 << LayerMask.NameToLayer("Clean"), cursedLayer = 1 << LayerMask.NameToLayer("Cursed");

      stirred.Value = true;
      Host.RunSeconds(0.3f);
      // No mask transition runs when the cursed flag does not change between states.
      Assert.Null(GameObject.Find("Mask(Clone)"));
      Assert.Equal(cursedLayer, Camera.main.cullingMask & (cleanLayer | cursedLayer));
    }

    // P11 ------------------------------------------------------------------------------------

    [Fact]
    public void P11_TaskDisplayAndRoomBadge()
    {
      // The shipped challenge graph (Resources/ChallengeGraph, started by the title's StaticInit): its tasks are in Room1.
      StateBool explored = GameSetup.ChallengeVars[0], chestOpen = GameSetup.ChallengeVars[1];
      // Room1's node counts as complete while the chest variable holds, and that drives the room
      // badge.
      Level.Scene("Room1", node => node.gameObject.AddComponent<NodeComplete>().m_checks = new[] { new StateVariableChecker(chestOpen) });
      // No settings step: the test only needs to be in Room1.
      Level.PlayInto("Room1");
      TextMesh text = GameObject.Find("Task Display").GetComponent<TextMesh>();
      Animation badge = GameObject.Find("Room Complete Badge").animation;
      // A few frames let the task display and badge pick up the state after the load.
      Host.RunFrames(3);
      Assert.Empty(Host.Exceptions);
      Assert.Equal("Task_ExploreRoom1", text.text);

      explored.Value = true;
      Host.RunFrames(2);
      Assert.Equal("Task_OpenChest", text.text);
      Assert.False(badge.isPlaying);
      // The challenge for the current room moves to OpenChest once exploring is done.
      Assert.Equal("OpenChest", ChallengeGraph.GetChallengeForLocation(Application.loadedLevelName).Name);

      chestOpen.Value = true;
      Host.RunFrames(2);
      Assert.Equal("Task_TheEnd", text.text);
      Assert.True(badge.isPlaying);
      // No challenge is left for Room1 once the chest is open.
      Assert.Null(ChallengeGraph.GetChallengeForLocation(Application.loadedLevelName));
      Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void P11_ChallengeGraphStartsOnceWithTheMap()
    {
      // Only the first challenge variable is needed to move the graph on.
      StateBool explored = GameSetup.ChallengeVars[0];
      Level.FirstLevel(node => { });
      Level.Play();                                         // the title's StaticInit started the graph with the map
      explored.Value = true;
      // The graph has moved on from its first challenge before the title is shown again.
      Assert.Equal("OpenChest", ChallengeGraph.GetChallenge().Name);
      // Escape opens the in-game menu, which holds the way back to the title.
      HostInput.PressKey(KeyCode.Escape);                   // the title again: its StaticInit wakes again
      Host.RunSeconds(1f);
      Level.Press("Exit to Title");
      Level.RunUntil(() => Application.loadedLevelName == GameSetup.TitleScene, 5f);
      // The graph keeps its place after the title's StaticInit runs again, so it is not started a
      // second time.
      Assert.Equal("OpenChest", ChallengeGraph.GetChallenge().Name);
      Assert.Empty(Host.Exceptions);
    }
  }
}
