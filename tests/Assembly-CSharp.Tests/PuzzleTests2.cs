using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
  /// <summary>
  /// Puzzles Z13-Z24: each puzzle is content of the first level, played on the start (Level.Play) and solved through
  /// HybridInput clicks and drags at world positions seen through the start's camera, clear of the HUD.
  /// Every completion queue sets the puzzle's complete state and counts its runs, so a second run shows.
  /// </summary>
  public class PuzzleTests2 : EngineTest, IDisposable
  {
    public PuzzleTests2() { GameSetup.Register(); }

    /// <summary>The stand-in logs exceptions of game code and goes on, as Unity does; none may have been thrown.</summary>
    public void Dispose() { Assert.Empty(Host.Exceptions); }

    /// <summary>
    /// The puzzle's complete state and run count (level state variables: a Kit is made before Play), the scene
    /// pieces and the input, given through the main camera (Level.Mouse).
    /// </summary>
    class Kit
    {
      public readonly StateBool Done = Var<StateBool>("puzzle complete");
      public readonly StateInt Runs = Var<StateInt>("completion runs");

      /// <summary>Sets serialized fields by name, as a scene load does.</summary>
      public static T Set<T>(T target, params object[] namesAndValues)
      {
        for (int i = 0; i < namesAndValues.Length; i += 2) Host.SetField(target, (string)namesAndValues[i], namesAndValues[i + 1]);
        return target;
      }

      /// <summary>A clickable object: a 60x60 box collider at the position.</summary>
      public static T Box<T>(string name, float x, float y) where T : Component
      {
        GameObject go = new GameObject(name, typeof(BoxCollider), typeof(T));
        go.GetComponent<BoxCollider>().size = new Vector3(60f, 60f, 10f);
        go.transform.position = new Vector3(x, y, 0f);
        return go.GetComponent<T>();
      }

      public static Sprite Spr(string name, Transform parent = null)
      {
        Sprite s = new GameObject(name, typeof(Sprite)).GetComponent<Sprite>();
        if (parent != null) s.transform.parent = parent;
        return s;
      }

      /// <summary>A queue whose SetStateVarsAction sets the state true and counts the run.</summary>
      public ActionQueue Queue(string name, StateBool state)
      {
        GameObject go = new GameObject(name);
        SetStateVarsAction set = go.AddComponent<SetStateVarsAction>();
        set.m_sets = new[] {
          new StateVariableSetter(state) { m_boolMode = SetBoolMode.SetTrue },
          new StateVariableSetter(Runs) { m_intMode = SetIntMode.Increment } };
        ActionQueue queue = go.AddComponent<ActionQueue>();
        queue.m_actions.Add(set);
        return queue;
      }

      /// <summary>The puzzle's completion queue: it sets Done.</summary>
      public T Completes<T>(T puzzle) where T : Puzzle
      {
        puzzle.m_actionQueueOnCompleted = Queue("On completed", Done);
        return puzzle;
      }

      public static Vector2 At(Component c) { return c.transform.position; }

      public static void Click(Component c, float seconds = 0.1f) { Click(At(c), seconds); }

      public static void Click(Vector2 world, float seconds = 0.1f)
      {
        Level.Click(world);
        Host.RunSeconds(seconds);
      }

      /// <summary>Press at one point, move there in steps with the button held, release.</summary>
      public static void Drag(Vector2 from, Vector2 to)
      {
        Level.Press(from);
        for (int i = 1; i <= 5; i++) Level.Press(Vector2.Lerp(from, to, i / 5f));
        Level.Release(to);
        Host.RunFrames(3);
      }

      public void AssertCompletedOnce(Puzzle puzzle)
      {
        Assert.True(Done.Value);
        Assert.Equal(1, Runs.Value);
        Assert.False(puzzle.Active);
        Assert.False(puzzle.CanBeActive);
      }
    }

    /// <summary>A state variable of the level (made before Play).</summary>
    static T Var<T>(string name) where T : StateVariable { return Level.Var<T>(name); }

    // Z13 ---------------------------------------------------------------------------------------------------

    class Giant
    {
      public GiantBattleController Controller;
      public GiantBattleGuard[] Guards = new GiantBattleGuard[4];
      public GiantBattleHotspot Hand, Head;
    }

    /// <summary>The giant's level variables, made now (before Play), and the content that builds its objects into g.</summary>
    static Action<Node> GiantLevel(Kit k, Giant g)
    {
      StateBool[] power = new StateBool[4];
      for (int i = 0; i < 4; i++) power[i] = Var<StateBool>("power" + i);
      // The scene points the head's Defeat and the controller's Defeated at one asset.
      StateBool handDefeated = Var<StateBool>("hand defeated"), headDefeated = Var<StateBool>("giant head defeated"), roar = Var<StateBool>("roar");
      object[] handVars = PartVars("Hand"), headVars = PartVars("Head");
      return node =>
      {
        g.Controller = k.Completes(Make("Giant", typeof(GiantBattleController)).GetComponent<GiantBattleController>());
        for (int i = 0; i < 4; i++)
        {
          // Above the inventory bar.
          GiantBattleGuard guard = Kit.Box<GiantBattleGuard>("Guard" + i, -300f + 100f * i, -200f);
          guard.gameObject.AddComponent<Animation>();
          Transform sprite = new GameObject("Sprite").transform;
          sprite.parent = guard.transform;
          Kit.Set(guard, "Controller", g.Controller, "GuardValue", i, "SpriteTrans", sprite,
            "ShowPower", power[i], "Animator", guard.GetComponent<Animation>());
          g.Guards[i] = guard;
        }
        g.Hand = Hotspot("Hand", -200f, 100f, true, new List<StateBool>(), handDefeated, g.Controller, handVars);
        g.Head = Hotspot("Head", 100f, 150f, false, new List<StateBool> { g.Hand.Defeat }, headDefeated, g.Controller, headVars);
        Kit.Set(g.Controller, "m_puzzleCompleteState", k.Done, "Defeated", headDefeated, "Head", g.Head,
          "Roar", roar, "Guardians", new List<GiantBattleGuard>(g.Guards));
      };
    }

    /// <summary>A giant part's own state variables, by field.</summary>
    static object[] PartVars(string name)
    {
      return new object[] { "ColourState", Var<StateInt>(name + " colour"), "Open", Var<StateBool>(name + " open"), "Idle", Var<StateBool>(name + " idle"),
        "Close", Var<StateBool>(name + " close"), "Complete", Var<StateBool>(name + " complete"), "Hurt", Var<StateBool>(name + " hurt") };
    }

    static GiantBattleHotspot Hotspot(string name, float x, float y, bool hands, List<StateBool> requirements, StateBool defeat,
      GiantBattleController controller, object[] vars)
    {
      return Kit.Set(Kit.Set(Kit.Box<GiantBattleHotspot>(name, x, y), "Controller", controller, "Requirements", requirements, "Hands", hands,
        "Defeat", defeat), vars);
    }

    /// <summary>Waits until the part shows a guardian colour (a hand opens), as its animation would let it.</summary>
    static int ColourShown(GiantBattleHotspot part)
    {
      for (int i = 0; i < 500 && (part.ColourState.Value < 0 || part.ColourState.Value > 3); i++) Host.Frame();
      Assert.InRange(part.ColourState.Value, 0, 3);
      if (part.Hands) part.Close.Value = false; // the opening animation's event
      return part.ColourState.Value;
    }

    static void Strike(Giant g, GiantBattleHotspot part, int guard)
    {
      Kit.Click(g.Guards[guard]);
      Kit.Click(part);
    }

    [Fact]
    public void Z13_GiantBattle()
    {
      Kit k = new Kit();
      Giant g = new Giant();
      Level.FirstLevel(GiantLevel(k, g));
      Level.Play();
      g.Hand.Idle.Value = true; // the hand's idle animation

      for (int hit = 0; hit < 3; hit++) Strike(g, g.Hand, ColourShown(g.Hand));
      Assert.True(g.Hand.Defeat.Value);
      Assert.False(k.Done.Value);

      for (int hit = 0; hit < 3; hit++) Strike(g, g.Head, ColourShown(g.Head));
      Assert.True(g.Head.Defeat.Value);
      k.AssertCompletedOnce(g.Controller);
    }

    [Fact]
    public void Z13_GiantBattleWrongGuardianMisses()
    {
      Kit k = new Kit();
      Giant g = new Giant();
      Level.FirstLevel(GiantLevel(k, g));
      Level.Play();
      g.Hand.Idle.Value = true;

      int colour = ColourShown(g.Hand);
      Kit.Click(g.Guards[(colour + 1) % 4]);
      Assert.True(g.Guards[(colour + 1) % 4].ShowPower.Value);
      Kit.Click(g.Hand);
      Assert.False(g.Hand.Hurt.Value);
      Assert.False(g.Guards[(colour + 1) % 4].ShowPower.Value); // lowered all the same
      Assert.Equal(colour, g.Hand.ColourState.Value);
    }

    // Z14 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z14_Lighthouse()
    {
      Kit k = new Kit();
      LighthousePuzzle puzzle = null;
      LighthousePuzzleShape[] shapes = new LighthousePuzzleShape[3];
      LighthousePuzzleRotator rotator = null;
      LighthousePuzzleResetButton reset = null;
      StateInt[] shapeTypes = new StateInt[3];
      for (int i = 0; i < 3; i++) shapeTypes[i] = Var<StateInt>("shape" + i);
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Lighthouse", typeof(LighthousePuzzle)).GetComponent<LighthousePuzzle>());
        Sprite type = Kit.Spr("Shape type");
        Kit.Set(puzzle, "m_puzzleCompleteState", k.Done, "m_shapeTypes", new[] { type, type, type, type, type, type, type, type, type, type });
        for (int i = 0; i < 3; i++)
        {
          shapes[i] = Kit.Spr("Shape" + i).gameObject.AddComponent<LighthousePuzzleShape>();
          shapes[i].transform.position = new Vector3(-100f + 100f * i, 100f, 0f);
          Kit.Set(shapes[i], "m_puzzle", puzzle, "m_shapeType", shapeTypes[i],
            "m_defaultShapeType", (LighthousePuzzleShapeType)(i + 1), "m_victoryShapeType", (LighthousePuzzleShapeType)((i + 1) % 3 + 1));
        }
        puzzle.m_shapes = shapes;
        rotator = Kit.Set(Kit.Box<LighthousePuzzleRotator>("Rotator", 0f, 0f), "m_puzzle", puzzle, "m_shapes", shapes);
        reset = Kit.Set(Kit.Box<LighthousePuzzleResetButton>("Reset", 200f, -200f), "m_puzzle", puzzle);
      });
      Level.Play();

      Kit.Click(rotator, 1.1f);
      Assert.Equal(new[] { 3, 1, 2 }, Array.ConvertAll(shapes, s => s.shapeType));
      Kit.Click(reset);
      Assert.Equal(new[] { 1, 2, 3 }, Array.ConvertAll(shapes, s => s.shapeType));
      Assert.False(k.Done.Value);

      Kit.Click(rotator, 1.1f);
      Kit.Click(rotator, 1.1f);
      Assert.Equal(new[] { 2, 3, 1 }, Array.ConvertAll(shapes, s => s.shapeType));
      k.AssertCompletedOnce(puzzle);
    }

    // Z15 ---------------------------------------------------------------------------------------------------

    class Lockbox
    {
      public LockboxParentPuzzle Puzzle;
      public LockboxDial Dial;
      public LockboxUnlock Unlock;
      public StateInt DialState;
      public Renderer Gem;
    }

    /// <summary>The lockbox's level variables, made now (before Play), and the content that builds its objects into b.</summary>
    static Action<Node> LockboxLevel(Kit k, Lockbox b)
    {
      b.DialState = Var<StateInt>("dial");
      StateBool initted = Var<StateBool>("lockbox initted");
      return node =>
      {
        b.Puzzle = k.Completes(Make("Lockbox", typeof(LockboxParentPuzzle)).GetComponent<LockboxParentPuzzle>());
        b.Dial = Kit.Box<LockboxDial>("Dial", -100f, 0f);
        GameObject[] faces = new GameObject[3];
        for (int i = 0; i < 3; i++) (faces[i] = Make("Face" + i, typeof(MeshRenderer))).transform.parent = b.Dial.transform;
        b.Gem = Make("Gem", typeof(MeshRenderer)).GetComponent<Renderer>();
        Kit.Set(b.Dial, "m_parentPuzzle", b.Puzzle, "m_dials", faces, "m_winObject", b.Gem.gameObject, "m_winIndex", 2, "m_dialStateInt", b.DialState);
        b.Unlock = Kit.Set(Kit.Box<LockboxUnlock>("Unlock", 100f, 0f), "m_parentPuzzle", b.Puzzle, "m_renderer", new Renderer[0]);
        Kit.Set(b.Puzzle, "m_missingStates", new StateBool[0], "m_completeStateVar", k.Done, "m_isInitted", initted,
          "m_dials", new[] { b.Dial }, "m_unlockButton", b.Unlock);
      };
    }

    [Fact]
    public void Z15_Lockbox()
    {
      Kit k = new Kit();
      Lockbox b = new Lockbox();
      Level.FirstLevel(LockboxLevel(k, b));
      Level.Play();

      Kit.Click(b.Dial);
      Kit.Click(b.Dial);
      Assert.Equal(2, b.DialState.Value);
      Kit.Click(b.Unlock);
      Assert.True(b.Gem.enabled);
      k.AssertCompletedOnce(b.Puzzle);
      Kit.Click(b.Dial);
      Assert.Equal(2, b.DialState.Value); // solved: the dial no longer turns
    }

    [Fact]
    public void Z15_LockboxRefusesAWrongCode()
    {
      Kit k = new Kit();
      Lockbox b = new Lockbox();
      Level.FirstLevel(LockboxLevel(k, b));
      Level.Play();

      Kit.Click(b.Dial);
      Kit.Click(b.Unlock);
      Assert.False(b.Gem.enabled);
      Assert.False(k.Done.Value);
      Assert.True(b.Puzzle.Active);
      Kit.Click(b.Dial);
      Kit.Click(b.Dial);
      Assert.Equal(0, b.DialState.Value); // the dial wraps round
    }

    // Z16 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z16_MirrorFlower()
    {
      Kit k = new Kit();
      MirrorFlowerParentPuzzle puzzle = null;
      StateBool[] toWin = { Var<StateBool>("mirror 1 placed"), Var<StateBool>("mirror 2 placed") };
      StateBool initted = Var<StateBool>("mirror initted");
      Level.FirstLevel(node =>
      {
        puzzle = Kit.Set(k.Completes(Make("Mirror flower", typeof(MirrorFlowerParentPuzzle)).GetComponent<MirrorFlowerParentPuzzle>()),
          "m_missingStates", new StateBool[0], "m_completeStateVar", k.Done, "m_isInitted", initted, "m_toWin", toWin);
      });
      Level.Play();
      Assert.True(puzzle.Active);

      // No input of its own: other objects of the scene (action queues) set the win states.
      toWin[0].Value = true;
      Host.Frame();
      Assert.True(puzzle.Active);
      Assert.False(k.Done.Value);
      toWin[1].Value = true;
      Host.Frame();
      k.AssertCompletedOnce(puzzle);
    }

    // Z17 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z17_ParentTest()
    {
      Kit k = new Kit();
      ParentTestPuzzle puzzle = null;
      TestCompleteButton button = null;
      StateBool missing = Var<StateBool>("test prerequisite");
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Parent test", typeof(ParentTestPuzzle)).GetComponent<ParentTestPuzzle>());
        button = Kit.Set(Kit.Box<TestCompleteButton>("Complete", 0f, 0f), "m_parentPuzzle", puzzle);
        Kit.Set(puzzle, "m_missingStates", new[] { missing }, "m_completeButton", button);
      });
      Level.Play();
      Assert.False(puzzle.Active);

      Kit.Click(button);
      Assert.False(k.Done.Value); // not enabled yet
      missing.Value = true;
      Assert.True(puzzle.Active);
      Kit.Click(button);
      Assert.True(k.Done.Value);
      Assert.False(puzzle.Active);
      Assert.Equal(1, k.Runs.Value);

      Node.LoadNode(GameSetup.StartScene); // reloaded with the prerequisite met, as saved
      Host.RunFrames(2);
      Assert.True(puzzle.Active);
      Kit.Click(button);
      Assert.True(k.Done.Value);
      Assert.Equal(2, k.Runs.Value); // the reloaded puzzle's completion ran
    }

    // Z18 ---------------------------------------------------------------------------------------------------

    static PotionsBottle Bottle(string name, float x, int target, bool hidden)
    {
      PotionsBottle bottle = Kit.Box<PotionsBottle>(name, x, 0f);
      Sprite glass = Kit.Spr(name + " glass", bottle.transform);
      glass.transform.position = bottle.transform.position;
      return Kit.Set(bottle, "m_targetColorIndex", target, "m_bottleSprite", glass, "m_fluidSprite", Kit.Spr(name + " fluid", bottle.transform),
        "m_isHidden", hidden);
    }

    static PotionsColorSelector Paint(string name, float y, int colour)
    {
      PotionsColorSelector paint = Kit.Box<PotionsColorSelector>(name, 200f, y);
      return Kit.Set(paint, "m_colorIndex", colour, "m_hoverSprite", Kit.Spr(name + " hover", paint.transform),
        "m_disabledSprite", Kit.Spr(name + " disabled", paint.transform), "m_lightSprite", Kit.Spr(name + " light", paint.transform));
    }

    [Fact]
    public void Z18_Potions()
    {
      Kit k = new Kit();
      PotionsPuzzle puzzle = null;
      PotionsBottle bottle = null, mixer = null;
      PotionsColorSelector red = null, blue = null;
      PotionsResetButton reset = null;
      Transform panel = null;
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Potions", typeof(PotionsPuzzle)).GetComponent<PotionsPuzzle>());
        bottle = Bottle("Bottle", -200f, 3, false);
        mixer = Bottle("Mixer", 0f, 0, true);
        red = Paint("Red", 100f, 1);
        blue = Paint("Blue", -100f, 2);
        reset = Kit.Box<PotionsResetButton>("Reset", 0f, -200f);
        Kit.Set(reset, "m_normalButton", Kit.Spr("normal", reset.transform), "m_downButton", Kit.Spr("down", reset.transform),
          "m_hoverButton", Kit.Spr("hover", reset.transform), "m_spriteText", Make("Reset text", typeof(PixelCorrectSpriteText)).GetComponent<PixelCorrectSpriteText>());
        panel = Make("Panel").transform;
        Kit.Set(puzzle, "m_puzzleCompleteState", k.Done, "m_targetBottles", new[] { bottle }, "m_mixingBottle", mixer,
          "m_colorSelectors", new[] { red, blue }, "m_resetButton", reset, "m_pouringPaintSprite", Kit.Spr("Pour"), "m_panelDoor", panel,
          "m_bottleFluidSpriteUVs", new SpriteUV[4], "m_pouringPaintSpriteUVs", new SpriteUV[3]);
      });
      Level.Play();

      Kit.Click(bottle, 0.7f); // onto the mixing tray
      Kit.Click(red, 0.9f);
      Assert.Equal(1, mixer.GetColor());
      Kit.Click(reset);
      Assert.Equal(0, mixer.GetColor());
      Kit.Click(red, 0.9f);
      Kit.Click(blue, 0.9f);
      Assert.Equal(3, mixer.GetColor());
      Kit.Click(mixer, 1.8f); // back to its place, then the panel slides open
      Assert.Equal(3, bottle.GetColor());
      Assert.Equal(-160f, panel.position.x, 3);
      k.AssertCompletedOnce(puzzle);
    }

    // Z19 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z19_SpotTheDifference()
    {
      Kit k = new Kit();
      SpotTheDifferencePuzzle puzzle = null;
      SpotTheDifferenceHotspot[] spots = new SpotTheDifferenceHotspot[2];
      PixelCorrectSpriteText label = null;
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Differences", typeof(SpotTheDifferencePuzzle)).GetComponent<SpotTheDifferencePuzzle>());
        for (int i = 0; i < 2; i++)
        {
          spots[i] = Kit.Box<SpotTheDifferenceHotspot>("Difference" + i, -100f + 200f * i, 0f);
          Kit.Set(spots[i], "m_sprite", Kit.Spr("Difference sprite" + i, spots[i].transform));
        }
        TaggedText tag = ScriptableObject.CreateInstance<TaggedText>();
        tag.text = "Differences left:";
        label = Make("Count", typeof(PixelCorrectSpriteText)).GetComponent<PixelCorrectSpriteText>();
        Kit.Set(puzzle, "m_puzzleCompleteState", k.Done, "m_hotspots", spots, "m_differencesTextTag", tag, "m_differencesText", label);
      });
      Level.Play();
      Assert.Equal("Differences left: 2", label.Text);

      Kit.Click(spots[0]);
      Kit.Click(spots[0]);
      Assert.Equal("Differences left: 1", label.Text);
      Assert.False(k.Done.Value);
      Kit.Click(spots[1]);
      Assert.Equal("Differences left: 0", label.Text);
      Kit.Click(spots[1]);
      k.AssertCompletedOnce(puzzle);
    }

    // Z20 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z20_SunMoon()
    {
      Kit k = new Kit();
      SunMoonController puzzle = null;
      SunMoonInput turnRight = null, turnLeft = null;
      StateBool sun = Var<StateBool>("sun lit"), moon = Var<StateBool>("moon lit"), sunsComplete = Var<StateBool>("suns complete");
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Sun and moon", typeof(SunMoonController)).GetComponent<SunMoonController>());
        Kit.Set(puzzle, "m_puzzleCompleteState", k.Done, "Suns", new List<StateBool> { sun }, "SunsPos", new List<int> { 5 },
          "Moons", new List<StateBool> { moon }, "MoonsPos", new List<int> { 3 }, "SunComplete", sunsComplete);
        Transform crystal = Make("Crystal").transform;
        turnRight = Kit.Set(Kit.Box<SunMoonInput>("Turn right", 100f, 0f), "Controller", puzzle, "Crystal", crystal, "Clockwise", true);
        turnLeft = Kit.Set(Kit.Box<SunMoonInput>("Turn left", -100f, 0f), "Controller", puzzle, "Crystal", crystal, "Clockwise", false);
      });
      Level.Play();

      Kit.Click(turnRight, 0.6f); // position 3: the moon's, but suns come first
      Assert.Equal(3, puzzle.CurrPos);
      Assert.False(moon.Value);
      Kit.Click(turnRight, 0.6f); // 5: the sun
      Assert.True(sun.Value);
      Assert.True(puzzle.SunComplete.Value);
      Assert.False(k.Done.Value);
      Kit.Click(turnLeft, 0.6f); // back to 3: now the moon lights
      Assert.True(moon.Value);
      Assert.Equal(270f, turnLeft.Crystal.eulerAngles.z, 2);
      k.AssertCompletedOnce(puzzle);
    }

    // Z21 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z21_Terrarium()
    {
      Kit k = new Kit();
      TerrariumController puzzle = null;
      TerrariumHotspot first = null, second = null;
      List<StateBool> closed = new List<StateBool>();
      for (int i = 0; i < 5; i++) closed.Add(Var<StateBool>("flap closed " + i));
      StateBool lidRaised = Var<StateBool>("lid raised");
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Terrarium", typeof(TerrariumController)).GetComponent<TerrariumController>());
        first = Kit.Set(Kit.Box<TerrariumHotspot>("Flap 0", -100f, 0f), "Controller", puzzle, "EffectedBools", new List<StateBool> { closed[0] },
          "ActiveState", lidRaised, "RequiredState", false);
        // Usable only once flap 0 is open.
        second = Kit.Set(Kit.Box<TerrariumHotspot>("Flap 4", 100f, 0f), "Controller", puzzle, "EffectedBools", new List<StateBool> { closed[4] },
          "ActiveState", closed[0], "RequiredState", false);
        Kit.Set(puzzle, "m_puzzleCompleteState", k.Done, "ClosedBools", closed, "Hotspots", new List<TerrariumHotspot> { first, second });
      });
      Level.Play();
      Assert.True(closed[0].Value && closed[4].Value);

      Kit.Click(second);
      Assert.True(closed[4].Value); // refused while flap 0 is closed
      Kit.Click(first);
      Assert.False(closed[0].Value);
      Kit.Click(second);
      Assert.False(closed[4].Value);
      k.AssertCompletedOnce(puzzle);
    }

    // Z22 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z22_Jigsaw()
    {
      Kit k = new Kit();
      JigsawPuzzle puzzle = null;
      JigsawPiece[] pieces = new JigsawPiece[2];
      StateString saved = Var<StateString>("jigsaw pieces");
      Vector2[] goals = { new Vector2(-50f, 0f), new Vector2(10f, 0f) };
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Jigsaw", typeof(JigsawPuzzle)).GetComponent<JigsawPuzzle>());
        JigsawPieceDragger dragger = Make("Dragger", typeof(JigsawPieceDragger)).GetComponent<JigsawPieceDragger>();
        dragger.GetComponent<Draggable>().m_clampTo = new Rect(-512f, -384f, 1024f, 768f);
        for (int i = 0; i < 2; i++) pieces[i] = Kit.Set(Kit.Box<JigsawPiece>("Piece" + i, -300f + 600f * i, -200f), "m_goalPoint", goals[i]);
        pieces[0].m_joinsWith = new[] { pieces[1] };
        pieces[1].m_joinsWith = new[] { pieces[0] };
        Kit.Set(puzzle, "m_puzzleCompleteState", k.Done, "m_stateString", saved, "m_pieces", pieces, "m_dragger", dragger);
      });
      Level.Play();

      Kit.Drag(Kit.At(pieces[0]), goals[0]);
      Assert.True(pieces[0].AbsoluteInPlace);
      Kit.Drag(Kit.At(pieces[1]), new Vector2(150f, 100f)); // nowhere near its place: stays loose
      Assert.False(pieces[1].AbsoluteInPlace);
      Assert.False(k.Done.Value);
      Kit.Drag(Kit.At(pieces[1]), goals[1] + new Vector2(5f, -5f));
      Assert.True(pieces[1].AbsoluteInPlace);
      Assert.Equal(goals[1], (Vector2)pieces[1].transform.position);
      Assert.Equal("0 0 - -", saved.Value);
      k.AssertCompletedOnce(puzzle);
    }

    // Z23 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z23_HiddenObjectCombo()
    {
      Kit k = new Kit();
      HiddenObjectComboPart key = null, lid = null, stick = null;
      StateBool opened = Var<StateBool>("lid opened");
      Level.FirstLevel(node =>
      {
        HiddenObjectComboPuzzle combo = Make("Combo", typeof(HiddenObjectComboPuzzle)).GetComponent<HiddenObjectComboPuzzle>();
        key = Kit.Box<HiddenObjectComboPart>("Key", -200f, -100f);
        stick = Kit.Box<HiddenObjectComboPart>("Stick", -300f, -100f);
        lid = Kit.Box<HiddenObjectComboPart>("Lid", 150f, 100f);
        foreach (HiddenObjectComboPart part in new[] { key, stick, lid }) part.m_states = new HiddenObjectComboPartState[0];
        key.m_canLift = stick.m_canLift = true;
        combo.m_parts = new[] { key, stick, lid };
        combo.m_reactions = new[] { new HiddenObjectComboReaction {
          m_activatedPart = lid, m_heldPart = key, m_requirements = new StateBool[0], m_effect = opened,
          m_actionLaunch = k.Queue("Open lid", k.Done) } };
      });
      Level.Play();

      Kit.Drag(Kit.At(stick), Kit.At(lid)); // no reaction: the stick goes back
      Assert.False(opened.Value);
      Assert.Equal(new Vector2(-300f, -100f), Kit.At(stick));
      Kit.Drag(Kit.At(key), Kit.At(lid));
      Assert.True(opened.Value);
      Assert.True(k.Done.Value);
      Assert.Equal(new Vector2(-200f, -100f), Kit.At(key));
      Assert.Null(HybridInput.CurrentInterloper);
    }

    // Z24 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z24_SkipThroughTheHintButton()
    {
      Kit k = new Kit();
      Lockbox b = new Lockbox();
      Level.Prefab<DifficultyManager>("EngineTitleInitPrefabs/DifficultyManager").m_minigameDefault = 1f; // a puzzle's skip meter charges in a second
      Level.FirstLevel(LockboxLevel(k, b));
      Level.Play();
      SimpleHintButton hint = GameObject.Find("Hint Button").GetComponent<SimpleHintButton>();
      Local3dText label = (Local3dText)Host.GetField(hint, "m_label");
      Assert.Same(b.Puzzle, HintController.RegisteredHintUser);
      Assert.Equal(HintMode.SKIP, HintController.DetectCurrentHintMode());

      Host.RunSeconds(1f);
      Kit.Click(hint); // the skip meter is still charging
      Assert.False(k.Done.Value);
      Host.RunSeconds(1.5f);
      Assert.Equal(1f, HintController.ChargeProgress);
      Assert.Equal("Skip", label.m_textMesh.text);
      Kit.Click(hint);
      Assert.Equal(2, b.DialState.Value); // the skip turns the dial to its win face
      k.AssertCompletedOnce(b.Puzzle);
      Assert.Null((MonoBehaviour)HintController.RegisteredHintUser);
    }

    [Fact]
    public void Z24_AskThePuzzleForHelp()
    {
      Kit k = new Kit();
      AssemblyPuzzle puzzle = null;
      SubtitledAudio hintLine = ScriptableObject.CreateInstance<SubtitledAudio>();
      hintLine.lines = new[] { new SubtitleLine { text = "The key might fit the lid.", startTime = 0f, endTime = 3f } };
      StateBool opened = Var<StateBool>("lid opened");
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Assembly", typeof(AssemblyPuzzle)).GetComponent<AssemblyPuzzle>());
        AssemblyPart key = Kit.Box<AssemblyPart>("Key", -200f, -100f), lid = Kit.Box<AssemblyPart>("Lid", 100f, 100f);
        key.m_states = lid.m_states = new PartState[0];
        key.m_canLift = true;
        puzzle.m_parts = new[] { key, lid };
        puzzle.m_reactions = new[] { new AssemblyReaction {
          m_activatedPart = lid, m_heldPart = key, m_requirements = new StateBool[0], m_effect = opened, m_hint = hintLine } };
        Kit.Set(puzzle, "m_missingStates", new StateBool[0], "m_completeStateVar", k.Done);
      });
      Level.Play();
      HintOverlay overlay = (HintOverlay)Object.FindObjectOfType(typeof(HintOverlay));
      Assert.Same(puzzle, PuzzleHelp.RegisteredPuzzle);

      Kit.Click(new Vector2(360f, 330f), 0.5f); // where the start put the help button
      Assert.Equal("The key might fit the lid.", overlay.HintText.text);
      Assert.False(k.Done.Value);
    }
  }
}
