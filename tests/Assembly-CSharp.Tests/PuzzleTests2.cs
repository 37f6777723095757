/*
 * Each test builds one puzzle's objects inside the callback given to Level.FirstLevel, runs
 * Level.Play, then plays it through Level.Click, Level.Drag or direct state writes and checks
 * state variables and the Completion k. The callbacks write their objects into captured locals or
 * holder classes (Giant, Lockbox), so those stay null until Play has run the callback. State
 * variables are made with Level.Bool, Level.Int or Level.Var before FirstLevel, so tests can read
 * and set them without going through the scene. Click and At are shared helpers: At reads a
 * component's world position and Click clicks there, then lets the host run for a set time so
 * animations and coroutines finish before the next assertion.
 */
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
    /// <summary>
    /// xUnit makes a new instance of the class for each test, so Register runs before every test
    /// and Dispose checks the exception log after every test.
    /// </summary>
    public PuzzleTests2() { GameSetup.Register(); }

    /// <summary>The stand-in logs exceptions of game code and goes on, as Unity does; none may have been thrown.</summary>
    public void Dispose() { Assert.Empty(Host.Exceptions); }

    /// <summary>
    /// The implicit Vector3 to Vector2 conversion drops z, so clicks and position checks use only x
    /// and y.
    /// </summary>
    static Vector2 At(Component c) { return c.transform.position; }

    /// <summary>
    /// Clicks at the component's current transform position, not where it was placed, so moved
    /// objects are still hit.
    /// </summary>
    static void Click(Component c, float seconds = 0.1f) { Click(At(c), seconds); }

    static void Click(Vector2 world, float seconds = 0.1f)
    {
      // Only the click is sent here; the RunSeconds below gives the click's response time to play
      // out before the caller asserts.
      Level.Click(world);
      // Defaults to 0.1 s, which the tests use for plain hotspots; animated moves (a rotator turn,
      // a bottle sliding) pass a longer time.
      Host.RunSeconds(seconds);
    }

    // Z13 ---------------------------------------------------------------------------------------------------

    class Giant
    {
      /// <summary>
      /// Filled only when the callback from GiantLevel runs during Play.
      /// </summary>
      public GiantBattleController Controller;
      /// <summary>
      /// Indexed by guard value 0 to 3, the same value ColourShown returns, so Strike can pick the
      /// matching guard by colour.
      /// </summary>
      public GiantBattleGuard[] Guards = new GiantBattleGuard[4];
      public GiantBattleHotspot Hand, Head;
    }

    /// <summary>The giant's level variables, made now (before Play), and the content that builds its objects into g.</summary>
    static Action<Node> GiantLevel(Completion k, Giant g)
    {
      // One power flag per guard, handed to that guard as ShowPower; the wrong-guardian test
      // watches it rise and fall.
      StateBool[] power = new StateBool[4];
      for (int i = 0; i < 4; i++) power[i] = Level.Bool("power" + i);
      // The scene points the head's Defeat and the controller's Defeated at one asset.
      StateBool handDefeated = Level.Bool("hand defeated"), headDefeated = Level.Bool("giant head defeated"), roar = Level.Bool("roar");
      // Each part gets its own six variables, named after the part, so the hand's and head's
      // colour and animation states never share a variable.
      object[] handVars = PartVars("Hand"), headVars = PartVars("Head");
      return node =>
      {
        // The component returned by k.Completes is the one the test later passes to
        // AssertCompletedOnce.
        g.Controller = k.Completes(Make("Giant", typeof(GiantBattleController)).GetComponent<GiantBattleController>());
        for (int i = 0; i < 4; i++)
        {
          // Above the inventory bar.
          GiantBattleGuard guard = Level.Add<GiantBattleGuard>(Level.Hotspot("Guard" + i, new Vector2(-300f + 100f * i, -200f)));
          // Added before the Fields call so GetComponent<Animation> below finds it for the
          // Animator field.
          guard.gameObject.AddComponent<Animation>();
          // An empty child transform stands as the guard's SpriteTrans.
          Transform sprite = new GameObject("Sprite").transform;
          sprite.parent = guard.transform;
          // GuardValue is set to the loop index, so guard i in the array also reports value i.
          Level.Fields(guard, "Controller", g.Controller, "GuardValue", i, "SpriteTrans", sprite,
            "ShowPower", power[i], "Animator", guard.GetComponent<Animation>());
          g.Guards[i] = guard;
        }
        // The hand has Hands set and no requirements; the head has Hands cleared and requires the
        // hand's Defeat state, so the head can only be fought after the hand falls.
        g.Hand = Hotspot("Hand", -200f, 100f, true, new List<StateBool>(), handDefeated, g.Controller, handVars);
        g.Head = Hotspot("Head", 100f, 150f, false, new List<StateBool> { g.Hand.Defeat }, headDefeated, g.Controller, headVars);
        // Guardians is a new list copied from the array, holding all four guards in index order.
        Level.Fields(g.Controller, "m_puzzleCompleteState", k.Done, "Defeated", headDefeated, "Head", g.Head,
          "Roar", roar, "Guardians", new List<GiantBattleGuard>(g.Guards));
      };
    }

    /// <summary>A giant part's own state variables, by field.</summary>
    static object[] PartVars(string name)
    {
      // Name/value pairs in the same form Level.Fields takes elsewhere; Hotspot passes the array
      // on as the part's remaining field settings.
      return new object[] { "ColourState", Level.Int(name + " colour"), "Open", Level.Bool(name + " open"), "Idle", Level.Bool(name + " idle"),
        "Close", Level.Bool(name + " close"), "Complete", Level.Bool(name + " complete"), "Hurt", Level.Bool(name + " hurt") };
    }

    static GiantBattleHotspot Hotspot(string name, float x, float y, bool hands, List<StateBool> requirements, StateBool defeat,
      GiantBattleController controller, object[] vars)
    {
      // Level.Fields is called with the added component first, and its return value is the hotspot
      // itself, so the setup and the return happen in one expression.
      return Level.Fields(Level.Add<GiantBattleHotspot>(Level.Hotspot(name, new Vector2(x, y)), "Controller", controller, "Requirements", requirements, "Hands", hands,
        "Defeat", defeat), vars);
    }

    /// <summary>Waits until the part shows a guardian colour (a hand opens), as its animation would let it.</summary>
    static int ColourShown(GiantBattleHotspot part)
    {
      // Polls one frame at a time for at most 500 frames, stopping as soon as the colour is in
      // 0..3; a value such as -1 keeps it waiting.
      for (int i = 0; i < 500 && (part.ColourState.Value < 0 || part.ColourState.Value > 3); i++) Host.Frame();
      // Fails the test if 500 frames pass and no colour has been shown.
      Assert.InRange(part.ColourState.Value, 0, 3);
      if (part.Hands) part.Close.Value = false; // the opening animation's event
      // The colour doubles as the index of the guard that can hurt the part.
      return part.ColourState.Value;
    }

    /// <summary>
    /// A strike selects the guard first and then clicks the part; each click is followed by the
    /// default 0.1 s of run time.
    /// </summary>
    static void Strike(Giant g, GiantBattleHotspot part, int guard)
    {
      Click(g.Guards[guard]);
      Click(part);
    }

    [Fact]
    public void Z13_GiantBattle()
    {
      Completion k = new Completion();
      Giant g = new Giant();
      Level.FirstLevel(GiantLevel(k, g));
      Level.Play();
      g.Hand.Idle.Value = true; // the hand's idle animation

      // ColourShown runs again before every hit, so each of the three strikes uses the colour the
      // hand shows at that moment.
      for (int hit = 0; hit < 3; hit++) Strike(g, g.Hand, ColourShown(g.Hand));
      Assert.True(g.Hand.Defeat.Value);
      // Defeating the hand alone must not complete the puzzle; only the head's defeat does.
      Assert.False(k.Done.Value);

      for (int hit = 0; hit < 3; hit++) Strike(g, g.Head, ColourShown(g.Head));
      Assert.True(g.Head.Defeat.Value);
      // After three hits on the head, the puzzle has completed exactly once.
      k.AssertCompletedOnce(g.Controller);
    }

    [Fact]
    public void Z13_GiantBattleWrongGuardianMisses()
    {
      Completion k = new Completion();
      Giant g = new Giant();
      Level.FirstLevel(GiantLevel(k, g));
      Level.Play();
      g.Hand.Idle.Value = true;

      int colour = ColourShown(g.Hand);
      // (colour + 1) % 4 always names a different guard: for colour 3 it gives guard 0.
      Click(g.Guards[(colour + 1) % 4]);
      // Selecting a guard raises its power flag at once.
      Assert.True(g.Guards[(colour + 1) % 4].ShowPower.Value);
      Click(g.Hand);
      Assert.False(g.Hand.Hurt.Value);
      Assert.False(g.Guards[(colour + 1) % 4].ShowPower.Value); // lowered all the same
      // A miss leaves the shown colour unchanged, so the part can still be hit with the right
      // guard.
      Assert.Equal(colour, g.Hand.ColourState.Value);
    }

    // Z14 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z14_Lighthouse()
    {
      Completion k = new Completion();
      LighthousePuzzle puzzle = null;
      LighthousePuzzleShape[] shapes = new LighthousePuzzleShape[3];
      LighthousePuzzleRotator rotator = null;
      LighthousePuzzleResetButton reset = null;
      StateInt[] shapeTypes = new StateInt[3];
      // One shape-type variable per shape, handed to it as m_shapeType.
      for (int i = 0; i < 3; i++) shapeTypes[i] = Level.Int("shape" + i);
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Lighthouse", typeof(LighthousePuzzle)).GetComponent<LighthousePuzzle>());
        Sprite type = Level.Spr("Shape type");
        // Ten entries, all the same sprite.
        Level.Fields(puzzle, "m_puzzleCompleteState", k.Done, "m_shapeTypes", new[] { type, type, type, type, type, type, type, type, type, type });
        for (int i = 0; i < 3; i++)
        {
          shapes[i] = Level.Spr("Shape" + i).gameObject.AddComponent<LighthousePuzzleShape>();
          shapes[i].transform.position = new Vector3(-100f + 100f * i, 100f, 0f);
          // Defaults are 1, 2, 3 for shapes 0..2; the victory type (i + 1) % 3 + 1 gives 2, 3, 1,
          // so the solved order is the defaults shifted twice.
          Level.Fields(shapes[i], "m_puzzle", puzzle, "m_shapeType", shapeTypes[i],
            "m_defaultShapeType", (LighthousePuzzleShapeType)(i + 1), "m_victoryShapeType", (LighthousePuzzleShapeType)((i + 1) % 3 + 1));
        }
        puzzle.m_shapes = shapes;
        // The rotator and its shapes share one array, the same one set as puzzle.m_shapes.
        rotator = Level.Add<LighthousePuzzleRotator>(Level.Hotspot("Rotator", Vector3.zero), "m_puzzle", puzzle, "m_shapes", shapes);
        reset = Level.Add<LighthousePuzzleResetButton>(Level.Hotspot("Reset", new Vector2(200f, -200f)), "m_puzzle", puzzle);
      });
      Level.Play();

      // 1.1 s lets the turn finish; one turn moves each type one shape to the right, so 1, 2, 3
      // becomes 3, 1, 2.
      Click(rotator, 1.1f);
      Assert.Equal(new[] { 3, 1, 2 }, Array.ConvertAll(shapes, s => s.shapeType));
      // Reset brings back the default types, and the puzzle stays unsolved.
      Click(reset);
      Assert.Equal(new[] { 1, 2, 3 }, Array.ConvertAll(shapes, s => s.shapeType));
      Assert.False(k.Done.Value);

      Click(rotator, 1.1f);
      // From the reset state, two turns give 3, 1, 2 and then 2, 3, 1, which matches every shape's
      // victory type.
      Click(rotator, 1.1f);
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
    static Action<Node> LockboxLevel(Completion k, Lockbox b)
    {
      // The dial's face index, read by the tests to follow its turns.
      b.DialState = Level.Int("dial");
      StateBool initted = Level.Bool("lockbox initted");
      return node =>
      {
        b.Puzzle = k.Completes(Make("Lockbox", typeof(LockboxParentPuzzle)).GetComponent<LockboxParentPuzzle>());
        b.Dial = Level.Add<LockboxDial>(Level.Hotspot("Dial", new Vector2(-100f, 0f)));
        GameObject[] faces = new GameObject[3];
        // Three face objects under the dial, so the dial index runs 0, 1, 2 and then wraps to 0.
        for (int i = 0; i < 3; i++) (faces[i] = Make("Face" + i, typeof(MeshRenderer))).transform.parent = b.Dial.transform;
        b.Gem = Make("Gem", typeof(MeshRenderer)).GetComponent<Renderer>();
        // The win index is 2, which the tests reach with two clicks from the starting face 0.
        Level.Fields(b.Dial, "m_parentPuzzle", b.Puzzle, "m_dials", faces, "m_winObject", b.Gem.gameObject, "m_winIndex", 2, "m_dialStateInt", b.DialState);
        // An empty renderer array is passed for the unlock button.
        b.Unlock = Level.Add<LockboxUnlock>(Level.Hotspot("Unlock", new Vector2(100f, 0f)), "m_parentPuzzle", b.Puzzle, "m_renderer", new Renderer[0]);
        // No missing states, so nothing holds the puzzle back at the start.
        Level.Fields(b.Puzzle, "m_missingStates", new StateBool[0], "m_completeStateVar", k.Done, "m_isInitted", initted,
          "m_dials", new[] { b.Dial }, "m_unlockButton", b.Unlock);
      };
    }

    [Fact]
    public void Z15_Lockbox()
    {
      Completion k = new Completion();
      Lockbox b = new Lockbox();
      Level.FirstLevel(LockboxLevel(k, b));
      Level.Play();

      // Two turns from face 0 reach face 2, the win index.
      Click(b.Dial);
      Click(b.Dial);
      Assert.Equal(2, b.DialState.Value);
      Click(b.Unlock);
      // Unlocking on the win face enables the gem's renderer.
      Assert.True(b.Gem.enabled);
      k.AssertCompletedOnce(b.Puzzle);
      Click(b.Dial);
      // Once solved, further clicks no longer turn the dial.
      Assert.Equal(2, b.DialState.Value); // solved: the dial no longer turns
    }

    [Fact]
    public void Z15_LockboxRefusesAWrongCode()
    {
      Completion k = new Completion();
      Lockbox b = new Lockbox();
      Level.FirstLevel(LockboxLevel(k, b));
      Level.Play();

      Click(b.Dial);
      // Pressing unlock on face 1 is refused: the gem stays hidden and the puzzle stays active and
      // incomplete.
      Click(b.Unlock);
      Assert.False(b.Gem.enabled);
      Assert.False(k.Done.Value);
      Assert.True(b.Puzzle.Active);
      Click(b.Dial);
      Click(b.Dial);
      // From face 1, two more turns go 2 and then 0.
      Assert.Equal(0, b.DialState.Value); // the dial wraps round
    }

    // Z16 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z16_MirrorFlower()
    {
      Completion k = new Completion();
      MirrorFlowerParentPuzzle puzzle = null;
      // Both flags must be set before the puzzle completes.
      StateBool[] toWin = { Level.Bool("mirror 1 placed"), Level.Bool("mirror 2 placed") };
      StateBool initted = Level.Bool("mirror initted");
      Level.FirstLevel(node =>
      {
        puzzle = Level.Fields(k.Completes(Make("Mirror flower", typeof(MirrorFlowerParentPuzzle)).GetComponent<MirrorFlowerParentPuzzle>()),
          "m_missingStates", new StateBool[0], "m_completeStateVar", k.Done, "m_isInitted", initted, "m_toWin", toWin);
      });
      Level.Play();
      Assert.True(puzzle.Active);

      // No input of its own: other objects of the scene (action queues) set the win states.
      toWin[0].Value = true;
      // One frame gives the puzzle time to react to the changed flag.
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
      Completion k = new Completion();
      ParentTestPuzzle puzzle = null;
      TestCompleteButton button = null;
      // Listed as the puzzle's only missing state, so the puzzle is inactive while this flag is
      // false.
      StateBool missing = Level.Bool("test prerequisite");
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Parent test", typeof(ParentTestPuzzle)).GetComponent<ParentTestPuzzle>());
        button = Level.Add<TestCompleteButton>(Level.Hotspot("Complete", Vector3.zero), "m_parentPuzzle", puzzle);
        Level.Fields(puzzle, "m_missingStates", new[] { missing }, "m_completeButton", button);
      });
      Level.Play();
      Assert.False(puzzle.Active);

      // Clicking while the puzzle is inactive does not complete it.
      Click(button);
      Assert.False(k.Done.Value); // not enabled yet
      missing.Value = true;
      // Setting the prerequisite makes the puzzle active straight away, without running a frame.
      Assert.True(puzzle.Active);

      Node.LoadNode(GameSetup.StartScene); // reloaded with the prerequisite met, before the first win
      // Two frames let the reloaded start scene set itself up before it is checked.
      Host.RunFrames(2);
      Assert.True(puzzle.Active);
      Assert.False(k.Done.Value);
      Click(button);
      // After the win the puzzle reports inactive, and the run counter shows the completion queue
      // ran once.
      Assert.True(k.Done.Value);
      Assert.False(puzzle.Active);
      Assert.Equal(1, k.Runs.Value);
    }

    // Z18 ---------------------------------------------------------------------------------------------------

    static PotionsBottle Bottle(string name, float x, int target, bool hidden)
    {
      // The bottle is a hotspot at height 0 whose glass and fluid sprites are children, so they
      // follow it when it moves.
      PotionsBottle bottle = Level.Add<PotionsBottle>(Level.Hotspot(name, new Vector2(x, 0f)));
      Sprite glass = Level.Spr(name + " glass", bottle.transform);
      // The target index is the colour the bottle must end up holding; hidden marks the mixing
      // bottle.
      return Level.Fields(bottle, "m_targetColorIndex", target, "m_bottleSprite", glass, "m_fluidSprite", Level.Spr(name + " fluid", bottle.transform),
        "m_isHidden", hidden);
    }

    static PotionsColorSelector Paint(string name, float y, int colour)
    {
      // Every paint sits at x = 200; only y and the colour index differ.
      PotionsColorSelector paint = Level.Add<PotionsColorSelector>(Level.Hotspot(name, new Vector2(200f, y)));
      return Level.Fields(paint, "m_colorIndex", colour, "m_hoverSprite", Level.Spr(name + " hover", paint.transform),
        "m_disabledSprite", Level.Spr(name + " disabled", paint.transform), "m_lightSprite", Level.Spr(name + " light", paint.transform));
    }

    [Fact]
    public void Z18_Potions()
    {
      Completion k = new Completion();
      PotionsPuzzle puzzle = null;
      PotionsBottle bottle = null, mixer = null;
      PotionsColorSelector red = null, blue = null;
      PotionsResetButton reset = null;
      Transform panel = null;
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Potions", typeof(PotionsPuzzle)).GetComponent<PotionsPuzzle>());
        // The bottle's target is 3, which needs both paints: red is 1, blue is 2, and the mixer
        // holds their sum.
        bottle = Bottle("Bottle", -200f, 3, false);
        mixer = Bottle("Mixer", 0f, 0, true);
        red = Paint("Red", 100f, 1);
        blue = Paint("Blue", -100f, 2);
        reset = Level.Add<PotionsResetButton>(Level.Hotspot("Reset", new Vector2(0f, -200f)));
        Level.Fields(reset, "m_normalButton", Level.Spr("normal", reset.transform), "m_downButton", Level.Spr("down", reset.transform),
          "m_hoverButton", Level.Spr("hover", reset.transform), "m_spriteText", Make("Reset text", typeof(PixelCorrectSpriteText)).GetComponent<PixelCorrectSpriteText>());
        panel = Make("Panel").transform;
        Level.Fields(puzzle, "m_puzzleCompleteState", k.Done, "m_targetBottles", new[] { bottle }, "m_mixingBottle", mixer,
          "m_colorSelectors", new[] { red, blue }, "m_resetButton", reset, "m_pouringPaintSprite", Level.Spr("Pour"), "m_panelDoor", panel,
          "m_bottleFluidSpriteUVs", new SpriteUV[4], "m_pouringPaintSpriteUVs", new SpriteUV[3]);
      });
      Level.Play();

      Click(bottle, 0.7f); // onto the mixing tray
      // 0.9 s lets the pour finish before the mixer's colour is read.
      Click(red, 0.9f);
      Assert.Equal(1, mixer.GetColor());
      Click(reset);
      // Reset empties the mixer back to colour 0.
      Assert.Equal(0, mixer.GetColor());
      Click(red, 0.9f);
      Click(blue, 0.9f);
      // Red then blue gives 1 + 2 = 3, the bottle's target.
      Assert.Equal(3, mixer.GetColor());
      Click(mixer, 1.8f); // back to its place, then the panel slides open
      Assert.Equal(3, bottle.GetColor());
      // Checked to three decimal places, because the slide ends on a float position.
      Assert.Equal(-160f, panel.position.x, 3);
      k.AssertCompletedOnce(puzzle);
    }

    // Z19 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z19_SpotTheDifference()
    {
      Completion k = new Completion();
      SpotTheDifferencePuzzle puzzle = null;
      SpotTheDifferenceHotspot[] spots = new SpotTheDifferenceHotspot[2];
      PixelCorrectSpriteText label = null;
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Differences", typeof(SpotTheDifferencePuzzle)).GetComponent<SpotTheDifferencePuzzle>());
        for (int i = 0; i < 2; i++)
        {
          // Spots sit at x = -100 and 100, each with a sprite child.
          spots[i] = Level.Add<SpotTheDifferenceHotspot>(Level.Hotspot("Difference" + i, new Vector2(-100f + 200f * i, 0f)));
          Level.Fields(spots[i], "m_sprite", Level.Spr("Difference sprite" + i, spots[i].transform));
        }
        TaggedText tag = ScriptableObject.CreateInstance<TaggedText>();
        // The label reads this text, a space, then the number of differences still to find.
        tag.text = "Differences left:";
        label = Make("Count", typeof(PixelCorrectSpriteText)).GetComponent<PixelCorrectSpriteText>();
        Level.Fields(puzzle, "m_puzzleCompleteState", k.Done, "m_hotspots", spots, "m_differencesTextTag", tag, "m_differencesText", label);
      });
      Level.Play();
      // The count is shown as soon as Play has run, before any click.
      Assert.Equal("Differences left: 2", label.Text);

      Click(spots[0]);
      // A second click on a found spot does not lower the count again.
      Click(spots[0]);
      Assert.Equal("Differences left: 1", label.Text);
      Assert.False(k.Done.Value);
      Click(spots[1]);
      Assert.Equal("Differences left: 0", label.Text);
      // A click on a spot already found gives time after the last find and must not add a second
      // completion run.
      Click(spots[1]);
      k.AssertCompletedOnce(puzzle);
    }

    // Z20 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z20_SunMoon()
    {
      Completion k = new Completion();
      SunMoonController puzzle = null;
      SunMoonInput turnRight = null, turnLeft = null;
      StateBool sun = Level.Bool("sun lit"), moon = Level.Bool("moon lit"), sunsComplete = Level.Bool("suns complete");
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Sun and moon", typeof(SunMoonController)).GetComponent<SunMoonController>());
        // A single sun at position 5 and a single moon at position 3; SunComplete is set once all
        // suns are lit.
        Level.Fields(puzzle, "m_puzzleCompleteState", k.Done, "Suns", new List<StateBool> { sun }, "SunsPos", new List<int> { 5 },
          "Moons", new List<StateBool> { moon }, "MoonsPos", new List<int> { 3 }, "SunComplete", sunsComplete);
        Transform crystal = Make("Crystal").transform;
        // Both inputs turn the same crystal; only the direction differs.
        turnRight = Level.Add<SunMoonInput>(Level.Hotspot("Turn right", new Vector2(100f, 0f)), "Controller", puzzle, "Crystal", crystal, "Clockwise", true);
        turnLeft = Level.Add<SunMoonInput>(Level.Hotspot("Turn left", new Vector2(-100f, 0f)), "Controller", puzzle, "Crystal", crystal, "Clockwise", false);
      });
      Level.Play();

      // 0.6 s lets the turn finish; the moon's position is reached first but it stays dark because
      // the suns are not done yet.
      Click(turnRight, 0.6f); // position 3: the moon's, but suns come first
      Assert.Equal(3, puzzle.CurrPos);
      Assert.False(moon.Value);
      Click(turnRight, 0.6f); // 5: the sun
      Assert.True(sun.Value);
      // Lighting the last sun sets SunComplete, but the puzzle also needs the moon.
      Assert.True(puzzle.SunComplete.Value);
      Assert.False(k.Done.Value);
      Click(turnLeft, 0.6f); // back to 3: now the moon lights
      Assert.True(moon.Value);
      // The crystal's z angle after the three turns is checked to two decimal places.
      Assert.Equal(270f, turnLeft.Crystal.eulerAngles.z, 2);
      k.AssertCompletedOnce(puzzle);
    }

    // Z21 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z21_Terrarium()
    {
      Completion k = new Completion();
      TerrariumController puzzle = null;
      TerrariumHotspot first = null, second = null;
      List<StateBool> closed = new List<StateBool>();
      // Five flap flags, but only flaps 0 and 4 get hotspots in this level.
      for (int i = 0; i < 5; i++) closed.Add(Level.Bool("flap closed " + i));
      StateBool lidRaised = Level.Bool("lid raised");
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Terrarium", typeof(TerrariumController)).GetComponent<TerrariumController>());
        // Each hotspot changes the flags in EffectedBools and depends on its ActiveState matching
        // RequiredState.
        first = Level.Add<TerrariumHotspot>(Level.Hotspot("Flap 0", new Vector2(-100f, 0f)), "Controller", puzzle, "EffectedBools", new List<StateBool> { closed[0] },
          "ActiveState", lidRaised, "RequiredState", false);
        // Usable only once flap 0 is open.
        second = Level.Add<TerrariumHotspot>(Level.Hotspot("Flap 4", new Vector2(100f, 0f)), "Controller", puzzle, "EffectedBools", new List<StateBool> { closed[4] },
          "ActiveState", closed[0], "RequiredState", false);
        // Both hotspots and all five flags are passed to the controller.
        Level.Fields(puzzle, "m_puzzleCompleteState", k.Done, "ClosedBools", closed, "Hotspots", new List<TerrariumHotspot> { first, second });
      });
      Level.Play();
      // After Play both flaps start closed.
      Assert.True(closed[0].Value && closed[4].Value);

      Click(second);
      // Flap 4's hotspot needs flap 0's closed flag to be false, so this click does nothing.
      Assert.True(closed[4].Value); // refused while flap 0 is closed
      Click(first);
      Assert.False(closed[0].Value);
      Click(second);
      Assert.False(closed[4].Value);
      // The puzzle completes after opening only these two flaps.
      k.AssertCompletedOnce(puzzle);
    }

    // Z22 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z22_Jigsaw()
    {
      Completion k = new Completion();
      JigsawPuzzle puzzle = null;
      JigsawPiece[] pieces = new JigsawPiece[2];
      // The piece layout is saved as a string in this variable.
      StateString saved = Level.Var<StateString>("jigsaw pieces");
      // Piece 0's goal is 60 units left of piece 1's goal.
      Vector2[] goals = { new Vector2(-50f, 0f), new Vector2(10f, 0f) };
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Jigsaw", typeof(JigsawPuzzle)).GetComponent<JigsawPuzzle>());
        JigsawPieceDragger dragger = Make("Dragger", typeof(JigsawPieceDragger)).GetComponent<JigsawPieceDragger>();
        // The clamp rectangle runs from -512 to 512 in x and -384 to 384 in y, so every position
        // used here lies inside it.
        dragger.GetComponent<Draggable>().m_clampTo = new Rect(-512f, -384f, 1024f, 768f);
        // The pieces start at (-300, -200) and (300, -200), far from their goals.
        for (int i = 0; i < 2; i++) pieces[i] = Level.Add<JigsawPiece>(Level.Hotspot("Piece" + i, new Vector2(-300f + 600f * i, -200f)), "m_goalPoint", goals[i]);
        // Each piece lists the other as a neighbour it joins with.
        pieces[0].m_joinsWith = new[] { pieces[1] };
        pieces[1].m_joinsWith = new[] { pieces[0] };
        Level.Fields(puzzle, "m_puzzleCompleteState", k.Done, "m_stateString", saved, "m_pieces", pieces, "m_dragger", dragger);
      });
      Level.Play();

      Level.Drag(At(pieces[0]), goals[0]);
      Assert.True(pieces[0].AbsoluteInPlace);
      // (150, 100) is well away from the goal at (10, 0), so the piece is not placed.
      Level.Drag(At(pieces[1]), new Vector2(150f, 100f)); // nowhere near its place: stays loose
      Assert.False(pieces[1].AbsoluteInPlace);
      Assert.False(k.Done.Value);
      // A drop 5 units right and 5 units down of the goal still counts as placed.
      Level.Drag(At(pieces[1]), goals[1] + new Vector2(5f, -5f));
      Assert.True(pieces[1].AbsoluteInPlace);
      // The placed piece snaps exactly onto its goal point.
      Assert.Equal(goals[1], (Vector2)pieces[1].transform.position);
      Assert.Equal("0 0 - -", saved.Value);
      k.AssertCompletedOnce(puzzle);
    }

    // Z23 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z23_HiddenObjectCombo()
    {
      Completion k = new Completion();
      HiddenObjectComboPart key = null, lid = null, stick = null;
      StateBool opened = Level.Bool("lid opened");
      Level.FirstLevel(node =>
      {
        // Not given to k.Completes; completion comes from the reaction's counting queue.
        HiddenObjectComboPuzzle combo = Make("Combo", typeof(HiddenObjectComboPuzzle)).GetComponent<HiddenObjectComboPuzzle>();
        key = Level.Add<HiddenObjectComboPart>(Level.Hotspot("Key", new Vector2(-200f, -100f)));
        stick = Level.Add<HiddenObjectComboPart>(Level.Hotspot("Stick", new Vector2(-300f, -100f)));
        lid = Level.Add<HiddenObjectComboPart>(Level.Hotspot("Lid", new Vector2(150f, 100f)));
        foreach (HiddenObjectComboPart part in new[] { key, stick, lid }) part.m_states = new HiddenObjectComboPartState[0];
        // Only the key and the stick can be lifted; the lid is a target only.
        key.m_canLift = stick.m_canLift = true;
        combo.m_parts = new[] { key, stick, lid };
        // The only reaction needs the key held while the lid is activated; it sets opened and
        // launches the queue that sets k.Done and counts its runs.
        combo.m_reactions = new[] { new HiddenObjectComboReaction {
          m_activatedPart = lid, m_heldPart = key, m_requirements = new StateBool[0], m_effect = opened,
          m_actionLaunch = Level.CountingQueue(k.Done, k.Runs) } };
      });
      Level.Play();

      // No reaction pairs the stick with the lid.
      Level.Drag(At(stick), At(lid)); // no reaction: the stick goes back
      Host.RunFrames(3);
      Assert.False(opened.Value);
      // After the three frames the stick is back at its start point.
      Assert.Equal(new Vector2(-300f, -100f), At(stick));
      Level.Drag(At(key), At(lid));
      Host.RunFrames(3);
      Assert.True(opened.Value);
      Assert.True(k.Done.Value);
      // The key also goes back to its start point after the reaction has run.
      Assert.Equal(new Vector2(-200f, -100f), At(key));
      // No part is left held after the drop.
      Assert.Null(HybridInput.CurrentInterloper);
    }

    [Fact]
    public void Z23_APartInACloseUpFollowsItsStateAfterTheCloseUpOpensAgain()
    {
      StateBool opened = Level.Bool("lid opened");
      HiddenObjectComboPart lid = null;
      Level.FirstLevel(node =>
      {
        // The close-up sits under a parent named Zoomups.
        Zoomup closeUp = Level.Child(new GameObject("Zoomups"), "Box Zoomup").AddComponent<Zoomup>();
        // The lid is placed inside the close-up object at z = -1.
        lid = Level.Add<HiddenObjectComboPart>(Level.Hotspot("Lid", new Vector3(150f, 100f, -1f), closeUp.gameObject));
        lid.gameObject.AddComponent<Sprite>();
        // The first state has no requirements; the second needs opened and marks the part
        // disabled.
        lid.m_states = new[] { new HiddenObjectComboPartState { m_requirements = new StateBool[0] },
          new HiddenObjectComboPartState { m_requirements = new[] { opened }, m_disabled = true } };
        GameObject box = Level.Hotspot("Box", Vector3.zero);
        Level.Meta(box);
        // Clicking the box opens the close-up.
        Level.Add<OpenZoomup>(box, open => { open.m_zoomup = closeUp; open.m_info = Level.On(); });
      });
      Level.Play();
      Level.Click(Vector3.zero);                            // open, close with the HUD's back button, open again
      Host.RunSeconds(1f);
      Level.Click("Back Button");
      Host.RunSeconds(1f);
      Level.Click(Vector3.zero);
      Host.RunSeconds(1f);
      // After the close-up is opened a second time, the lid is on layer 8.
      Assert.Equal(8, lid.gameObject.layer);
      opened.Value = true;
      // Setting opened moves the lid to its ignore layer without running a frame.
      Assert.Equal(Layer.GetIgnore(lid.gameObject), lid.gameObject.layer);
    }

    // Z24 ---------------------------------------------------------------------------------------------------

    [Fact]
    public void Z24_SkipThroughTheHintButton()
    {
      Completion k = new Completion();
      Lockbox b = new Lockbox();
      // The default is set on the prefab before FirstLevel and Play.
      Level.Prefab<DifficultyManager>("EngineTitleInitPrefabs/DifficultyManager").m_minigameDefault = 1f; // a puzzle's skip meter charges in a second
      Level.FirstLevel(LockboxLevel(k, b));
      Level.Play();
      // The hint button is found by name in the HUD, and its private label is read through
      // Host.GetField.
      SimpleHintButton hint = GameObject.Find("Hint Button").GetComponent<SimpleHintButton>();
      Local3dText label = (Local3dText)Host.GetField(hint, "m_label");
      // Play registers the lockbox as the hint user and puts the hint into skip mode.
      Assert.Same(b.Puzzle, HintController.RegisteredHintUser);
      Assert.Equal(HintMode.SKIP, HintController.DetectCurrentHintMode());

      Host.RunSeconds(1f);
      // One second after Play the skip is still refused.
      Click(hint); // the skip meter is still charging
      Assert.False(k.Done.Value);
      Host.RunSeconds(1.5f);
      // After 2.5 s in all the charge is full and the label reads Skip.
      Assert.Equal(1f, HintController.ChargeProgress);
      Assert.Equal("Skip", label.m_textMesh.text);
      Click(hint);
      // The skip turns the dial to its win face and completes the puzzle.
      Assert.Equal(2, b.DialState.Value); // the skip turns the dial to its win face
      k.AssertCompletedOnce(b.Puzzle);
      // Once the puzzle is done it is no longer registered as the hint user.
      Assert.Null((MonoBehaviour)HintController.RegisteredHintUser);
    }

    [Fact]
    public void Z24_AskThePuzzleForHelp()
    {
      Completion k = new Completion();
      AssemblyPuzzle puzzle = null;
      SubtitledAudio hintLine = ScriptableObject.CreateInstance<SubtitledAudio>();
      // One subtitle line shown from 0 to 3 s; the test expects this text in the overlay.
      hintLine.lines = new[] { new SubtitleLine { text = "The key might fit the lid.", startTime = 0f, endTime = 3f } };
      StateBool opened = Level.Bool("lid opened");
      Level.FirstLevel(node =>
      {
        puzzle = k.Completes(Make("Assembly", typeof(AssemblyPuzzle)).GetComponent<AssemblyPuzzle>());
        AssemblyPart key = Level.Add<AssemblyPart>(Level.Hotspot("Key", new Vector2(-200f, -100f))), lid = Level.Add<AssemblyPart>(Level.Hotspot("Lid", new Vector2(100f, 100f)));
        // Neither part has states; only the key can be lifted.
        key.m_states = lid.m_states = new PartState[0];
        key.m_canLift = true;
        puzzle.m_parts = new[] { key, lid };
        // The only reaction pairs the key with the lid and carries the hint line.
        puzzle.m_reactions = new[] { new AssemblyReaction {
          m_activatedPart = lid, m_heldPart = key, m_requirements = new StateBool[0], m_effect = opened, m_hint = hintLine } };
        // No missing states, so the puzzle takes part from the start and can register for help.
        Level.Fields(puzzle, "m_missingStates", new StateBool[0], "m_completeStateVar", k.Done);
      });
      Level.Play();
      // The overlay is looked up after Play.
      HintOverlay overlay = (HintOverlay)Object.FindObjectOfType(typeof(HintOverlay));
      Assert.Same(puzzle, PuzzleHelp.RegisteredPuzzle);

      Click(new Vector2(360f, 330f), 0.5f); // where the start put the help button
      // Asking for help shows the hint of the puzzle's reaction and does not complete the puzzle.
      Assert.Equal("The key might fit the lid.", overlay.HintText.text);
      Assert.False(k.Done.Value);
    }
  }
}
