/*
 * Drives each of the twelve puzzle components through a solution, and nine of them through one
 * failure path as well, from inside the first level. A Build helper runs each factory inside
 * Level.FirstLevel's callback and then plays the level. The factory wires the objects together by
 * setting fields by name. State variables are made with Level.Bool or Level.Int before Build, so
 * the factory closures and the assertions share the same instances. Each test then feeds mouse
 * frames or elapsed time through Level and Host and checks state values, positions, colliders and
 * renderers. Every success path ends with k.AssertCompletedOnce on the returned puzzle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace GameTests
{
  /// <summary>
  /// Puzzles Z1-Z12, each built in the first level as its scene holds it, laid out for a screen of 1024 x 768 units
  /// from (0, 0): a spot (x, y) of that layout stands at (x - 512, y - 384) before the start's camera, whose origin
  /// is the middle of the screen. Input goes in through the kit (Level).
  /// </summary>
  public class PuzzleTests : EngineTest
  {
    /// <summary>
    /// Set up in the constructor; its Done flag and Queue() are handed to every puzzle as the
    /// complete state and completed-action queue, and AssertCompletedOnce checks them at the end of
    /// each success path.
    /// </summary>
    readonly Completion k;

    /// <summary>
    /// xUnit builds a new instance of the class for every test, so this registration and a fresh
    /// completion helper come before each test.
    /// </summary>
    public PuzzleTests()
    {
      GameSetup.Register();
      k = new Completion();
    }

    /// <summary>Where the spot (x, y) of the puzzles' layout stands, at depth z.</summary>
    static Vector3 At(float x, float y, float z = 0f) { return new Vector3(x - 512f, y - 384f, z); }

    /// <summary>Where the pointer put an object: the pointer's world position comes back from the screen's pixels, to a hundredth.</summary>
    static void AssertAt(Vector3 expected, Transform moved)
    {
      // The distance is measured in world units, so a pointer position that has gone through
      // screen pixels may be off by a little and still pass.
      float off = (expected - moved.position).magnitude;
      Assert.True(off < 0.01f, "expected " + expected + ", was " + off + " away");
    }

    /// <summary>One frame with the mouse on the object, its button down or up.</summary>
    static void Mouse(string name, bool down) { Level.Mouse(Level.At(name), down); }

    /// <summary>Press on one object, move while held, release on the other.</summary>
    static void Drag(string from, string to) { Level.Drag(Level.At(from), Level.At(to)); }

    /// <summary>Whether AudioManager is playing the clip of that name.</summary>
    static bool Playing(string clip) { return GameObject.Find("AudioManager One-Shot: " + clip) != null; }

    /// <summary>Builds the puzzle in the first level, as its scene load does, and plays into it.</summary>
    T Build<T>(System.Func<T> build) where T : Puzzle
    {
      // The factory's result only leaves the callback through this local; the objects are created
      // during the level's own load, not before it.
      T puzzle = null;
      Level.FirstLevel(node => puzzle = build());
      Level.Play();
      return puzzle;
    }

    // Z1: lift the lid and put it on the jar. ----------------------------------------------------------------------

    AssemblyPuzzle BuildAssembly(StateBool effect, System.Action<AssemblyReaction> scene = null)
    {
      // Lid at layout (200, 200), world (-312, -184), is the only liftable part; jar at (600,
      // 200). The single reaction fires when the lid is held over the jar and sets the given
      // effect, with no requirements unless the scene callback adds some.
      return Build(() =>
      {
        AssemblyPart lid = Level.Add<AssemblyPart>(Level.Hotspot("Lid", At(200f, 200f)), "m_states", new PartState[0], "m_canLift", true);
        AssemblyPart jar = Level.Add<AssemblyPart>(Level.Hotspot("Jar", At(600f, 200f)), "m_states", new PartState[0]);
        AssemblyReaction reaction = new AssemblyReaction { m_activatedPart = jar, m_heldPart = lid, m_requirements = new StateBool[0], m_effect = effect };
        // Runs before the puzzle is built, so a test can add requirements or a fail queue that the
        // puzzle sees from the start.
        if (scene != null) scene(reaction);
        return Level.Add<AssemblyPuzzle>(new GameObject("Assembly"), "m_missingStates", new StateBool[0],
          "m_completeStateVar", k.Done, "m_parts", new[] { lid, jar }, "m_reactions", new[] { reaction },
          "m_actionQueueOnCompleted", k.Queue());
      });
    }

    [Fact]
    public void Z1_Assembly()
    {
      StateBool lidOn = Level.Bool("LidOn");
      AssemblyPuzzle puzzle = BuildAssembly(lidOn);
      Assert.True(puzzle.Active);

      // Presses on the lid, carries it over the jar and releases it there, which is what the
      // reaction's held and activated parts ask for.
      Drag("Lid", "Jar");

      Assert.True(lidOn.Value);
      Assert.Null(puzzle.Held);
      // After the drop the lid is back at its built spot, At(200, 200) = (-312, -184, 0), and no
      // part is held.
      Assert.Equal(At(200f, 200f), GameObject.Find("Lid").transform.position);
      k.AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z1_Assembly_AReactionWhoseRequirementIsUnmetRunsItsFailQueue()
    {
      // JarEmpty starts false, so the only reaction's requirement is unmet on the first drag.
      StateBool lidOn = Level.Bool("LidOn"), jarEmpty = Level.Bool("JarEmpty"), failed = Level.Bool("Failed");
      StateInt fails = Level.Int("Fails");
      AssemblyPuzzle puzzle = BuildAssembly(lidOn, r =>
      {
        r.m_requirements = new[] { jarEmpty };
        r.m_failLaunch = Level.CountingQueue(failed, fails);
      });

      Drag("Lid", "Jar");
      // The test gives the fail queue two frames to run before it reads the counter.
      Host.RunFrames(2);
      Assert.Equal(1, fails.Value);
      Assert.False(lidOn.Value);
      Assert.False(k.Done.Value);

      // With the requirement now met, the same drag sets LidOn and completes the puzzle, and the
      // earlier failure must not have counted as a completion.
      jarEmpty.Value = true;
      Drag("Lid", "Jar");
      Assert.True(lidOn.Value);
      k.AssertCompletedOnce(puzzle);
    }

    // Z2: roll the ball along the track to the win spot. -----------------------------------------------------------

    [Fact]
    public void Z2_Barrel()
    {
      // BallSpot is expected to hold the id of the spot the ball stands on, 1 after start and 3
      // once it has rolled to the win spot.
      StateInt ballSpot = Level.Int("BallSpot"), lidAngle = Level.Int("LidAngle");
      StateBool initted = Level.Bool("BarrelInitted");
      BarrelParentPuzzle puzzle = Build(() =>
      {
        GameObject go = new GameObject("Barrel");
        BarrelSpot[] spots = new BarrelSpot[3];
        // Spots are made from the last one back, so each spot's m_next0Spot can point to spots[i +
        // 1], which already exists; Spot3 has no next spot. They stand at layout x 200, 400, 600,
        // all at y 300.
        for (int i = 2; i >= 0; i--)
        {
          spots[i] = new GameObject("Spot" + (i + 1)).AddComponent<BarrelSpot>();
          spots[i].transform.position = At(200f + 200f * i, 300f);
          Level.Fields(spots[i], "m_id", i + 1, "m_next0Spot", i < 2 ? spots[i + 1] : null);
        }
        GameObject lid = Level.Hotspot("Lid", At(800f, 600f), go);
        // The ball is placed at layout (0, 0) and depth -1; the start then moves it to its default
        // spot, as the assertion on At(200, 300, -1) shows. Its parent puzzle is set after the
        // puzzle exists.
        BarrelBall ball = Level.Add<BarrelBall>(Level.Hotspot("Ball", At(0f, 0f, -1f), go, 40f), "m_parentPuzzle", null,
          "m_defaultSpot", spots[0], "m_ballStateVar", ballSpot, "m_lidObject", lid, "m_sceneObject", go, "m_speed", 400, "m_renderer", new Renderer[0]);
        BarrelLid barrelLid = Level.Add<BarrelLid>(lid, "m_lidStateVar", lidAngle, "m_renderer", new Renderer[0]);
        // m_winId 3 matches the id of the last spot, Spot3.
        BarrelParentPuzzle barrel = Level.Add<BarrelParentPuzzle>(go, "m_missingStates", new StateBool[0],
          "m_completeStateVar", k.Done, "m_isInitted", initted, "m_winId", 3,
          "m_ball", ball, "m_lid", barrelLid, "m_spots", spots, "m_actionQueueOnCompleted", k.Queue());
        // The ball and the lid need the puzzle and the puzzle needs them, so their back references
        // are filled in once all three exist.
        Level.Fields(ball, "m_parentPuzzle", barrel);
        Level.Fields(barrelLid, "m_parentPuzzle", barrel);
        return barrel;
      });
      Assert.Equal(1, ballSpot.Value);
      Assert.Equal(At(200f, 300f, -1f), GameObject.Find("Ball").transform.position);

      Level.Click("Ball");
      // Waits at most 3 seconds of game time for the ball to roll the 400 layout units from Spot1
      // to Spot3 and finish the puzzle.
      Level.RunUntil(() => k.Done.Value, 3f);
      Assert.Equal(3, ballSpot.Value);
      Assert.Equal(At(600f, 300f, -1f), GameObject.Find("Ball").transform.position);
      k.AssertCompletedOnce(puzzle);
    }

    // Z3: turn the disc, raise the guardian the boss's staff shows, strike the boss with it. ----------------------

    BattleController BuildBattle()
    {
      // The five used flags and the staff value are state variables made before the level loads;
      // the factory hands the same list and value to the controller.
      List<StateBool> used = new List<StateBool>();
      for (int i = 0; i < 5; i++) used.Add(Level.Bool("GuardianUsed" + i));
      StateInt staff = Level.Int("BossStaff");
      return Build(() =>
      {
        GameObject go = new GameObject("Battle");
        BattleController battle = go.AddComponent<BattleController>();
        Transform ring = new GameObject("Ring").transform;
        ring.parent = go.transform;
        // The guardians hang under this ring at layout (512, 300); each input hotspot is made at
        // layout (0, 0) with a 60-unit size, and the test reads positions only from the objects
        // the controller moves.
        ring.position = At(512f, 300f);
        List<BattleGuardians> guardians = new List<BattleGuardians>();
        for (int i = 0; i < 5; i++)
        {
          GameObject g = new GameObject("Guardian" + i);
          g.transform.parent = ring;
          BattleGuardians guardian = Level.Add<BattleGuardians>(g, "Controller", battle, "SpriteTrans", Level.Spr("Sprite", g.transform).transform);
          Level.Add<BattleGuardianInput>(Level.Hotspot("GuardianInput" + i, At(0f, 0f), g, 60f), "Parent", guardian);
          guardians.Add(guardian);
        }
        // TurnLeft is at the right side of the screen, (900, 150), with Clockwise false; TurnRight
        // is at (100, 150) with Clockwise true.
        Level.Add<BattleRotate>(Level.Hotspot("TurnLeft", At(900f, 150f), go, 40f), "Controller", battle, "Clockwise", false);
        Level.Add<BattleRotate>(Level.Hotspot("TurnRight", At(100f, 150f), go, 40f), "Controller", battle, "Clockwise", true);
        GameObject boss = Level.Hotspot("Boss", At(512f, 650f), go, 150f);
        // A one-frame strike sequence whose only sprite slot is empty.
        SpriteSequence strike = ScriptableObject.CreateInstance<SpriteSequence>();
        strike.sprites = new SpriteUV[1];
        Level.Add<BattleBoss>(boss, "Controller", battle, "Flash", boss.AddComponent<Animation>(),
          "Strike", Level.Add<SpriteAnimation>(boss, "m_sequence", strike));
        // The controller's fields are set last, once the guardians, boss and disc they refer to
        // exist.
        Level.Fields(battle, "Disc", new GameObject("Disc").transform, "GuardiansUsed", used, "Guardians", guardians,
          "Boss", boss.GetComponent<BattleBoss>(), "BossStaff", staff, "xRadius", 300f, "yRadius", 150f,
          "m_puzzleCompleteState", k.Done, "m_actionQueueOnCompleted", k.Queue());
        return battle;
      });
    }

    /// <summary>The guardian facing the boss: the disc stands at 72 degrees times its index.</summary>
    static int Facing(BattleController battle) { return Mathf.RoundToInt(battle.Disc.localEulerAngles.z / 72f) % 5; }

    /// <summary>
    /// Seed 3 makes the boss's staff start on guardian 3, which the first assertion pins down.
    /// </summary>
    [Fact]
    public void Z3_Battle()
    {
      HostRandom.SetSeed(3);
      BattleController battle = BuildBattle();
      Assert.Equal(3, battle.BossStaff.Value);

      // Each pass takes one step: wait while the staff names a guardian already used, turn the
      // disc while the wrong guardian faces the boss, otherwise strike with the right one. The
      // 200-pass cap ends the loop if the puzzle never completes, and the assertions then report
      // it.
      for (int tries = 0; tries < 200 && !k.Done.Value; tries++)
      {
        int staff = battle.BossStaff.Value;
        if (battle.GuardiansUsed[staff].Value)
          Host.RunSeconds(0.5f);   // the staff moves on to an unused guardian every 7 s
        else if (Facing(battle) != staff)
        {
          // One click is expected to turn the disc by a full guardian step within the 3 seconds
          // waited; Facing then reads the new index, for example 144 degrees gives 2 and 360 gives
          // 5 % 5 = 0.
          Level.Click("TurnLeft");
          Host.RunSeconds(3f);
        }
        else
          Drag("GuardianInput" + staff, "Boss");
      }

      // The run counts as won only if all five guardians were used and the boss's collider is off.
      Assert.True(battle.GuardiansUsed.TrueForAll(u => u.Value));
      Assert.False(GameObject.Find("Boss").collider.enabled);
      k.AssertCompletedOnce(battle);
    }

    [Fact]
    public void Z3_Battle_AStrikeWithAnotherGuardianThanTheStaffsIsRefused()
    {
      // Guardian 0 faces the boss at start while the staff names guardian 3, so this strike uses
      // the wrong guardian.
      BattleController battle = BuildBattle();
      Assert.Equal(0, Facing(battle));
      Assert.Equal(3, battle.BossStaff.Value);

      // Down on the guardian and then still down over the boss: the held guardian's sprite follows
      // the pointer to the boss's spot at depth -900.
      Mouse("GuardianInput0", true);
      Mouse("Boss", true);
      Assert.True(battle.CanAttack());
      AssertAt(At(512f, 650f, -900f), battle.Guardians[0].SpriteTrans);
      // Releasing over the boss with the wrong guardian leaves it unused, ends the attack and puts
      // its sprite back at its local origin.
      Mouse("Boss", false);

      Assert.False(battle.GuardiansUsed[0].Value);
      Assert.False(battle.CanAttack());
      Assert.Equal(Vector3.zero, battle.Guardians[0].SpriteTrans.localPosition);
    }

    // Z4: carry each book to its spot on the shelf. ---------------------------------------------------------------

    BookshelfPuzzle BuildBookshelf()
    {
      // Book i starts at layout (300 + 400i, 150) and belongs to spot i at (300 + 400i, 600); each
      // spot carries a child sprite named Shelved i.
      return Build(() =>
      {
        BookshelfBook[] books = new BookshelfBook[2];
        BookshelfSpot[] spots = new BookshelfSpot[2];
        for (int i = 0; i < 2; i++)
        {
          GameObject spot = Level.Hotspot("Spot" + i, At(300f + 400f * i, 600f));
          spots[i] = Level.Add<BookshelfSpot>(spot, "m_sprite", Level.Spr("Shelved" + i, spot.transform));
          GameObject book = Level.Hotspot("Book" + i, At(300f + 400f * i, 150f));
          books[i] = Level.Add<BookshelfBook>(book, "m_correctSpot", spots[i], "m_sprite", Level.Spr("Pile" + i, book.transform));
        }
        // The bookshelf hotspot is 1000 units wide at depth 10, while the books and spots stand at
        // depth 0. Empty sound and subtitle arrays give the puzzle no clips to play.
        return Level.Add<BookshelfPuzzle>(Level.Hotspot("Bookshelf", At(512f, 384f, 10f), null, 1000f),
          "m_puzzleCompleteState", k.Done, "m_books", books, "m_spots", spots, "m_spotClickSubtitles", new SubtitledAudio[0],
          "m_pickupSounds", new AudioClip[0], "m_goodUseSounds", new AudioClip[0], "m_badUseSounds", new AudioClip[0],
          "m_actionQueueOnCompleted", k.Queue());
      });
    }

    [Fact]
    public void Z4_Bookshelf()
    {
      BookshelfPuzzle puzzle = BuildBookshelf();

      // A placed book is expected to disable its own collider, so it can no longer be picked up,
      // and one book alone does not complete the shelf.
      Drag("Book0", "Spot0");
      Assert.True(GameObject.Find("Spot0").GetComponent<BookshelfSpot>().BookInPlace);
      Assert.False(GameObject.Find("Book0").collider.enabled);
      Assert.False(k.Done.Value);
      Drag("Book1", "Spot1");

      Assert.True(GameObject.Find("Spot1").GetComponent<BookshelfSpot>().BookInPlace);
      k.AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z4_Bookshelf_ABookDroppedOnAnotherSpotGoesBack()
    {
      BookshelfPuzzle puzzle = BuildBookshelf();

      // Book0 is picked up and held over Spot1, which is not its correct spot. While it is held,
      // the Shelved0 sprite follows the pointer to Spot1's position at depth -100.
      Mouse("Book0", true);
      Mouse("Spot1", true);
      Assert.Equal(GameObject.Find("Book0").GetComponent<BookshelfBook>(), puzzle.SelectedBook);
      AssertAt(At(700f, 600f, -100f), GameObject.Find("Shelved0").transform);
      // The release on the wrong spot clears the selection and sends Shelved0 back to its own
      // spot, At(300, 600), with neither spot filled.
      Mouse("Spot1", false);

      Assert.False(GameObject.Find("Spot0").GetComponent<BookshelfSpot>().BookInPlace);
      Assert.False(GameObject.Find("Spot1").GetComponent<BookshelfSpot>().BookInPlace);
      Assert.Null(puzzle.SelectedBook);
      Assert.Equal(At(300f, 600f), GameObject.Find("Shelved0").transform.position);
    }

    // Z5: drag the toothpick stack onto the grid cell that wants a toothpick. --------------------------------------

    BridgePuzzle BuildBridge(params BridgePieceType[] cells)
    {
      // Cell x stands at layout (400 + 100x, 400) at depth -5 with a 90-unit size and wants
      // cells[x]; the playfield is one row, as wide as the arguments given.
      return Build(() =>
      {
        BridgePieceHotspot[] hotspots = new BridgePieceHotspot[cells.Length];
        for (int x = 0; x < cells.Length; x++)
          hotspots[x] = Level.Add<BridgePieceHotspot>(Level.Hotspot("Cell" + x, At(400f + 100f * x, 400f, -5f), null, 90f),
            "m_gridX", x, "m_targetPieceType", cells[x]);
        // A single toothpick piece (m_numPieces 1) sits at layout (200, 150); the MeshRenderer
        // gives the test a renderer that shows whether the stack is still available.
        GameObject stack = Level.Hotspot("Toothpicks", At(200f, 150f), null, 60f);
        stack.AddComponent<MeshRenderer>();
        BridgePieceDefinition piece = Level.Add<BridgePieceDefinition>(stack, "m_pieceID", BridgePieceID.MarshmallowWithToothpicks,
          "m_numPieces", 1, "m_quantityText", new GameObject("Count").AddComponent<PixelCorrectSpriteText>());
        BridgePuzzle bridge = Level.Add<BridgePuzzle>(new GameObject("Bridge"), "m_puzzleCompleteState", k.Done,
          "m_playfieldWidth", cells.Length, "m_playfieldHeight", 1, "m_pieceDefinitions", new[] { piece }, "m_pieceHotspots", hotspots,
          "m_actionQueueOnCompleted", k.Queue());
        // Reset at layout (900, 150) is the way the second bridge test gets its stack back.
        Level.Add<BridgePuzzleReset>(Level.Hotspot("Reset", At(900f, 150f)), "m_puzzle", bridge);
        return bridge;
      });
    }

    static bool Placed(string cell) { return GameObject.Find(cell).GetComponent<BridgePieceHotspot>().Placed; }

    [Fact]
    public void Z5_Bridge()
    {
      // Only Cell0 wants a piece, so one placement completes the bridge; Cell1 is Empty.
      BridgePuzzle puzzle = BuildBridge(BridgePieceType.ToothpickV, BridgePieceType.Empty);

      Drag("Toothpicks", "Cell0");

      Assert.True(Placed("Cell0"));
      Assert.False(GameObject.Find("Toothpicks").renderer.enabled);
      // After the drop the used-up stack is hidden and back at its start spot.
      Assert.Equal(At(200f, 150f), GameObject.Find("Toothpicks").transform.position);
      k.AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z5_Bridge_APieceOnACellOfAnotherTypeIsRefusedAndResetRestoresTheStack()
    {
      BuildBridge(BridgePieceType.ToothpickV, BridgePieceType.ToothpickH);

      // Cell1 wants a horizontal toothpick, so the piece is refused and stays held at the
      // pointer's last spot, Cell1's (500, 400), with the stack still shown.
      Drag("Toothpicks", "Cell1");
      Assert.False(Placed("Cell1"));
      Assert.True(GameObject.Find("Toothpicks").renderer.enabled);
      AssertAt(At(500f, 400f), GameObject.Find("Toothpicks").transform);   // still held

      // The piece is still held, so a plain click on the matching cell places it.
      Level.Click("Cell0");
      Assert.True(Placed("Cell0"));
      Assert.False(GameObject.Find("Toothpicks").renderer.enabled);

      // The reset takes the piece off Cell0 and shows the stack again without completing the
      // puzzle.
      Level.Click("Reset");
      Assert.False(Placed("Cell0"));
      Assert.True(GameObject.Find("Toothpicks").renderer.enabled);
      Assert.False(k.Done.Value);
    }

    // Z6: click the clock face while the pendulum swings through the shown target. ---------------------------------

    static readonly Dictionary<ClockParentPuzzle.TARGETS, float> s_swing = new Dictionary<ClockParentPuzzle.TARGETS, float>
    {
      { ClockParentPuzzle.TARGETS.TRIANGLE, 10f }, { ClockParentPuzzle.TARGETS.CIRCLE, 330f }
    };

    /// <summary>
    /// Each target kind gets its own hit flag and a plain object named after the enum value
    /// ("TRIANGLE", "CIRCLE"), which Shown looks up by name. The wrong-target clip is named "Miss"
    /// so Playing can detect it.
    /// </summary>
    ClockParentPuzzle BuildClock()
    {
      Dictionary<ClockParentPuzzle.TARGETS, StateBool> hit = new Dictionary<ClockParentPuzzle.TARGETS, StateBool>();
      foreach (ClockParentPuzzle.TARGETS kind in s_swing.Keys) hit[kind] = Level.Bool("Hit" + kind);
      StateBool initted = Level.Bool("ClockInitted");
      return Build(() =>
      {
        ClockParentPuzzle clock = new GameObject("Clock").AddComponent<ClockParentPuzzle>();
        List<ClockTarget> targets = new List<ClockTarget>();
        foreach (ClockParentPuzzle.TARGETS kind in s_swing.Keys)
          targets.Add(Level.Add<ClockTarget>(new GameObject(kind.ToString(), typeof(MeshRenderer)), "m_stateVar", hit[kind], "m_target", kind));
        Level.Fields(clock, "m_missingStates", new StateBool[0], "m_completeStateVar", k.Done,
          "m_isInitted", initted, "m_targets", targets.ToArray(), "WrongTarget", new AudioClip("Miss", 1f),
          "m_pendulum", Level.Add<ClockPendulum>(new GameObject("Pendulum"), "m_parentPuzzle", clock),
          "m_clockFace", Level.Add<ClockFaceButton>(Level.Hotspot("Face", At(512f, 384f), null, 300f), "m_parentPuzzle", clock, "m_renderer", new Renderer[0]),
          "m_actionQueueOnCompleted", k.Queue());
        return clock;
      });
    }

    /// <summary>The target shown once the swap is over (faded in to half alpha).</summary>
    static ClockTarget Shown(ClockParentPuzzle clock)
    {
      // The names match the target objects that BuildClock creates from s_swing's keys.
      ClockTarget[] targets = System.Array.ConvertAll(new[] { "TRIANGLE", "CIRCLE" }, n => GameObject.Find(n).GetComponent<ClockTarget>());
      ClockTarget shown = null;
      // The condition assigns shown as a side effect, so the loop ends on the first frame the
      // clock is idle and a target's alpha is exactly 0.5. If that never happens within 2 seconds,
      // shown stays null and the next assertion fails.
      Level.RunUntil(() => !clock.IsBusy() && (shown = System.Array.Find(targets, t => t.renderer.material.color.a == 0.5f)) != null, 2f);
      Assert.NotNull(shown);
      return shown;
    }

    /// <summary>
    /// Sets the angle by hand in place of the animation, so the click sees a known angle: 10 for
    /// TRIANGLE, 330 for CIRCLE, and 180 for a miss.
    /// </summary>
    static void Swing(float angle) { GameObject.Find("Pendulum").transform.eulerAngles = new Vector3(0f, 0f, angle); }

    [Fact]
    public void Z6_Clock()
    {
      ClockParentPuzzle puzzle = BuildClock();

      // Two rounds, one for each target, are expected to be needed; each round waits for the next
      // target to be shown.
      for (int round = 0; round < 2; round++)
      {
        ClockTarget shown = Shown(puzzle);
        Swing(s_swing[shown.GetTarget()]);   // the pendulum's animation
        Level.Click("Face");
        Assert.True(shown.IsWin());
      }

      // Completion is checked after half a second of game time.
      Host.RunSeconds(0.5f);
      k.AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z6_Clock_AClickOutsideTheTargetsSwingMisses()
    {
      ClockParentPuzzle puzzle = BuildClock();

      ClockTarget shown = Shown(puzzle);
      // 180 degrees is neither target's swing angle in s_swing, so the click misses.
      Swing(180f);
      Level.Click("Face");

      Assert.True(Playing("Miss"));
      Assert.False(shown.IsWin());
      // The miss neither wins the shown target nor the one shown next, and the puzzle stays
      // active.
      Assert.False(Shown(puzzle).IsWin());
      Assert.True(puzzle.Active);
    }

    // Z7: repeat the pattern of collar lights, one step longer each round. -----------------------------------------

    CollarController BuildCollar()
    {
      return Build(() =>
      {
        // Two pieces at layout x 300 and 700; CallOrder 0 then 1 gives a one-step round followed
        // by a two-step round.
        CollarController collar = new GameObject("Collar").AddComponent<CollarController>();
        List<CollarHotspot> pieces = new List<CollarHotspot>();
        for (int i = 0; i < 2; i++)
        {
          GameObject piece = Level.Hotspot("Piece" + i, At(300f + 400f * i, 400f));
          pieces.Add(Level.Add<CollarHotspot>(piece, "Controller", collar, "Position", i, "PieceSprite", Level.Spr("Light" + i, piece.transform)));
        }
        Level.Fields(collar, "CollarPieces", pieces, "CallOrder", new List<int> { 0, 1 },
          "m_puzzleCompleteState", k.Done, "m_actionQueueOnCompleted", k.Queue());
        return collar;
      });
    }

    /// <summary>Watches the pattern (input is locked while it plays), then presses the pieces in turn.</summary>
    static void WatchAndRepeat(CollarController collar, params int[] presses)
    {
      // First waits up to 1 second for the pattern to start and lock input, then up to 5 seconds
      // for it to end, so the clicks never arrive while input is locked. The quarter second after
      // each click spaces the presses.
      Level.RunUntil(() => collar.Locked, 1f);
      Level.RunUntil(() => !collar.Locked, 5f);
      foreach (int piece in presses)
      {
        Level.Click("Piece" + piece);
        Host.RunSeconds(0.25f);
      }
    }

    [Fact]
    public void Z7_Collar()
    {
      CollarController collar = BuildCollar();

      // Round one shows one step, piece 0; round two shows both, 0 then 1, and only the second
      // round completes the puzzle.
      WatchAndRepeat(collar, 0);
      Assert.False(k.Done.Value);
      WatchAndRepeat(collar, 0, 1);

      k.AssertCompletedOnce(collar);
    }

    [Fact]
    public void Z7_Collar_AWrongPressStartsThePatternOver()
    {
      CollarController collar = BuildCollar();

      WatchAndRepeat(collar, 0);
      // In the two-step round the first press should be piece 0, so pressing 1 is wrong.
      WatchAndRepeat(collar, 1);
      Level.RunUntil(() => !collar.Locked, 2f);
      // Back to a one-step round: the first piece ends it, then the two-step pattern is shown again.
      Level.Click("Piece0");
      Host.RunSeconds(0.25f);
      Assert.False(k.Done.Value);
      WatchAndRepeat(collar, 0, 1);
      k.AssertCompletedOnce(collar);
    }

    // Z8: click the tile the prompt names; each right answer lights a light. ---------------------------------------

    DoorParentPuzzle BuildDoor()
    {
      // Three tiles but only two lights: two right answers are expected to light both lights and
      // complete the door.
      StateBool[] won = { Level.Bool("TileWon0"), Level.Bool("TileWon1"), Level.Bool("TileWon2") }, lit = { Level.Bool("Lit0"), Level.Bool("Lit1") };
      StateBool initted = Level.Bool("DoorInitted");
      StateInt prompt = Level.Int("Prompt");
      return Build(() =>
      {
        DoorParentPuzzle door = new GameObject("Door").AddComponent<DoorParentPuzzle>();
        DoorTile[] tiles = new DoorTile[3];
        for (int i = 0; i < tiles.Length; i++)
        {
          TaggedText question = ScriptableObject.CreateInstance<TaggedText>();
          // Tile i's question text is "Question" + i, which Asked turns back into the tile's name.
          question.text = "Question" + i;
          tiles[i] = Level.Add<DoorTile>(Level.Hotspot("Tile" + i, At(200f + 300f * i, 400f)), "m_parentPuzzle", door,
            "m_tileStateBool", won[i], "m_question", question, "m_renderer", new Renderer[0],
            "m_wrongSprite", new GameObject("Wrong" + i, typeof(MeshRenderer)), "m_winSprite", new GameObject("Won" + i, typeof(MeshRenderer)),
            "CorrectSound", new AudioClip("Right" + i, 1f), "IncorrectSound", new AudioClip("Wrong" + i, 1f));
        }
        DoorLight[] lights = new DoorLight[2];
        for (int i = 0; i < lights.Length; i++)
          lights[i] = Level.Add<DoorLight>(new GameObject("Light" + i, typeof(MeshRenderer)), "m_isWinStateVar", lit[i]);
        Level.Fields(door, "m_missingStates", new StateBool[0], "m_completeStateVar", k.Done,
          "m_isInitted", initted, "m_tiles", tiles, "m_currentTileStateVar", prompt,
          "m_textSprite", new GameObject("Prompt").AddComponent<PixelCorrectSpriteText>(), "m_lights", lights,
          "m_actionQueueOnCompleted", k.Queue());
        return door;
      });
    }

    /// <summary>The tile the prompt asks for, once the new prompt has faded in.</summary>
    static string Asked(DoorParentPuzzle door)
    {
      SpriteText prompt = GameObject.Find("Prompt").GetComponent<SpriteText>();
      // Exact alpha 1 means the new prompt has fully faded in. The tile is read from the text's
      // digits, for example "Question2" gives "Tile2".
      Level.RunUntil(() => !door.IsSwappingTile && prompt.renderer.material.color.a == 1f, 3f);
      return "Tile" + prompt.Text.Substring("Question".Length);
    }

    static bool Lit(int light) { return GameObject.Find("Light" + light).GetComponent<DoorLight>().Win; }

    static bool Won(string tile) { return GameObject.Find(tile).GetComponent<DoorTile>().IsWin(); }

    [Fact]
    public void Z8_Door()
    {
      DoorParentPuzzle puzzle = BuildDoor();

      // Each right answer lights the next light in order, so light 1 stays off after the first
      // answer.
      Level.Click(Asked(puzzle));
      Assert.True(Lit(0));
      Assert.False(Lit(1));
      Level.Click(Asked(puzzle));

      Assert.True(Lit(1));
      k.AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z8_Door_AWrongTilePutsOutTheLightsAndClearsTheTiles()
    {
      DoorParentPuzzle puzzle = BuildDoor();

      string right = Asked(puzzle);
      Level.Click(right);
      Assert.True(Won(right));
      string asked = Asked(puzzle);
      // Picks the one tile that is neither the asked one nor the one already won, so the click is
      // wrong without undoing the earlier answer.
      Level.Click(System.Array.Find(new[] { "Tile0", "Tile1", "Tile2" }, t => t != asked && t != right));
      // One frame for the wrong answer to take effect before the checks.
      Host.Frame();

      Assert.False(Lit(0));
      Assert.False(Won(right));
      // After the reset the prompt moves to a different tile than the one just missed.
      Assert.NotEqual(asked, Asked(puzzle));
      Assert.True(puzzle.Active);

      // The cleared tile still answers with its sound, right or wrong.
      Level.Click(right);
      // The tile number is read back from the name to build its clip names, for example "Tile1"
      // gives "Right1" and "Wrong1".
      string n = right.Substring("Tile".Length);
      Assert.True(Playing("Right" + n) || Playing("Wrong" + n));
    }

    // Z9: paint every section of the dragon. ------------------------------------------------------------------------

    /// <summary>Section0 also paints Section1 (its connection); Colour1 and Colour2 are the paint pots.</summary>
    [Fact]
    public void Z9_DragonPaint()
    {
      DragonPaintController dragon = Build(() =>
      {
        // Sections stand at layout x 200, 500 and 800 at y 500, each with a child Scales sprite;
        // pot c (1 or 2) stands at (300c, 150) and sets colour c.
        DragonPaintController d = new GameObject("Dragon").AddComponent<DragonPaintController>();
        DragonPaintSection[] sections = new DragonPaintSection[3];
        for (int i = 0; i < sections.Length; i++)
        {
          GameObject box = Level.Hotspot("Section" + i, At(200f + 300f * i, 500f));
          sections[i] = Level.Add<DragonPaintSection>(box, "Controller", d, "ScaleSection", Level.Spr("Scales" + i, box.transform),
            "Connections", new DragonPaintSection[0]);
        }
        // The link is one way: painting Section0 also paints Section1, but painting Section1 does
        // not touch Section0.
        sections[0].Connections = new[] { sections[1] };
        for (int c = 1; c <= 2; c++)
          Level.Add<DragonPaintColor>(Level.Hotspot("Colour" + c, At(300f * c, 150f)), "m_controller", d, "m_color", c);
        Level.Fields(d, "AllSections", sections, "m_puzzleCompleteState", k.Done, "m_actionQueueOnCompleted", k.Queue());
        return d;
      });
      DragonPaintSection[] s = dragon.AllSections;
      Assert.True(dragon.Active);

      // A click before any pot is chosen leaves the section at colour 0 with its scales hidden.
      Level.Click("Section0");
      Assert.Equal(0, s[0].CurrentColor);
      Assert.False(s[0].ScaleSection.renderer.enabled);

      Level.Click("Colour1");
      // Colour 1 on Section0 spreads to its connection, giving [1, 1, 0], and the puzzle stays
      // active while Section2 is unpainted.
      Level.Click("Section0");
      Assert.Equal(new[] { 1, 1, 0 }, System.Array.ConvertAll(s, x => x.CurrentColor));
      Assert.True(s[1].ScaleSection.renderer.enabled);
      Assert.True(dragon.Active);

      Level.Click("Colour2");
      // Section2 has no connections, so only it takes colour 2; every section now has a colour and
      // the puzzle completes.
      Level.Click("Section2");
      Assert.Equal(new[] { 1, 1, 2 }, System.Array.ConvertAll(s, x => x.CurrentColor));
      k.AssertCompletedOnce(dragon);

      // Once won, the sections take no more paint.
      Level.Click("Section0");
      Assert.Equal(1, s[0].CurrentColor);
    }

    // Z10: put each key in its drawer slot and try them. ------------------------------------------------------------

    DrawerController BuildDrawers(StateBool halfClosed)
    {
      // Slot i stands at layout (300 + 400i, 500) and wants key i; key i starts at (300 + 400i,
      // 200). The slots' key values and the keys' used flags are state variables.
      StateInt[] slotKey = { Level.Int("SlotKey0"), Level.Int("SlotKey1") };
      StateBool[] keyUsed = { Level.Bool("KeyUsed0"), Level.Bool("KeyUsed1") };
      StateInt fails = Level.Int("Fails");
      return Build(() =>
      {
        DrawerController drawers = new GameObject("Drawers").AddComponent<DrawerController>();
        List<DrawerHotspot> slots = new List<DrawerHotspot>();
        List<DrawerKey> keys = new List<DrawerKey>();
        for (int i = 0; i < 2; i++)
        {
          slots.Add(Level.Add<DrawerHotspot>(Level.Hotspot("Slot" + i, At(300f + 400f * i, 500f)), "Controller", drawers,
            "KeyInt", slotKey[i], "CorrectKey", i));
          GameObject key = Level.Hotspot("Key" + i, At(300f + 400f * i, 200f));
          keys.Add(Level.Add<DrawerKey>(key, "Controller", drawers, "Used", keyUsed[i],
            "Key", Level.Spr("KeySprite" + i, key.transform).transform, "KeyID", i));
        }
        Level.Add<DrawerTry>(Level.Hotspot("Try", At(512f, 150f)), "Controller", drawers);
        // The same HalfClosed flag is both the controller's field and the target of the fail
        // queue, so a test can watch the failure through it.
        Level.Fields(drawers, "DrawerHotspots", slots, "DrawerKeys", keys, "HalfClosed", halfClosed,
          "FailQueue", Level.CountingQueue(halfClosed, fails), "m_puzzleCompleteState", k.Done,
          "m_actionQueueOnCompleted", k.Queue());
        return drawers;
      });
    }

    [Fact]
    public void Z10_Drawer()
    {
      DrawerController drawers = BuildDrawers(Level.Bool("HalfClosed"));

      for (int i = 0; i < 2; i++)
      {
        // Key i is selected, then put in the matching slot i, which stores i in that slot's key
        // value and marks the key used.
        Level.Click("Key" + i);
        Assert.Equal(drawers.DrawerKeys[i], drawers.SelectedKey);
        Level.Click("Slot" + i);
        Assert.Equal(i, drawers.DrawerHotspots[i].KeyInt.Value);
        Assert.True(drawers.DrawerKeys[i].Used.Value);
      }
      // Try is pressed only after both keys are in their slots.
      Level.Click("Try");

      k.AssertCompletedOnce(drawers);
    }

    [Fact]
    public void Z10_Drawer_AWrongKeyRunsTheFailQueueWhichBlocksInput()
    {
      StateBool halfClosed = Level.Bool("HalfClosed");
      DrawerController drawers = BuildDrawers(halfClosed);

      Level.Click("Key0");
      // Key 0 goes into slot 1, whose correct key is 1, so the try fails.
      Level.Click("Slot1");
      Level.Click("Try");
      // Five frames let the fail queue run.
      Host.RunFrames(5);

      Assert.True(halfClosed.Value);
      Assert.False(k.Done.Value);
      Level.Click("Key1");
      // While the failure holds, a click on a key selects nothing.
      Assert.Null(drawers.SelectedKey);
    }

    // Z11: turn each face tile to its picture. -----------------------------------------------------------------------

    [Fact]
    public void Z11_Faces()
    {
      FacesController faces = Build(() =>
      {
        FacesController f = new GameObject("Faces").AddComponent<FacesController>();
        List<FacesHotspot> tiles = new List<FacesHotspot>();
        for (int i = 0; i < 2; i++)
        {
          // Each tile has a Sprite component and three empty piece slots; tile i starts at
          // position 0 and wants position i + 1.
          GameObject tile = Level.Hotspot("Face" + i, At(300f + 400f * i, 400f), null, 150f);
          tile.AddComponent<Sprite>();
          tiles.Add(Level.Add<FacesHotspot>(tile, "Controller", f, "StartPos", 0, "TargetPos", i + 1,
            "Pieces", new List<SpriteUV>(new SpriteUV[3]), "PiecesGlows", new List<SpriteUV>(new SpriteUV[3]),
            "GlowSprite", Level.Spr("Glow" + i, tile.transform)));
        }
        Level.Fields(f, "FacePieces", tiles, "m_puzzleCompleteState", k.Done, "m_actionQueueOnCompleted", k.Queue());
        return f;
      });

      // One click takes Face0 to its target; Face1 needs a second click, so the puzzle is not done
      // until the third click.
      Level.Click("Face0");
      Level.Click("Face1");
      // 0.3 seconds are waited after the clicks before the checks.
      Host.RunSeconds(0.3f);
      Assert.False(k.Done.Value);
      Level.Click("Face1");
      Host.RunSeconds(0.3f);

      Assert.True(faces.FacePieces.TrueForAll(f => f.Complete()));
      k.AssertCompletedOnce(faces);
    }

    // Z12: catch the fish each orb wants, in orb order, over three stages. -----------------------------------------

    FishScript BuildPond()
    {
      StateBool[] stages = { Level.Bool("Stage1"), Level.Bool("Stage2"), Level.Bool("Stage3") };
      StateBool started = Level.Bool("MinigameStarted");
      return Build(() =>
      {
        // The pond is laid out about the world's origin: the fish swim x -900 to 1000, y -150 to 240; the orbs
        // stand above them and rise out of view to change their fish.
        GameObject go = new GameObject("Pond");
        FishScript pond = go.AddComponent<FishScript>();
        // Orb i stands at world x -450 + 150i, so -300 to 300 for i = 1 to 5, at y 300. Each orb
        // gets a child sprite for every fish colour and for the check mark.
        for (int i = 1; i <= 5; i++)
        {
          GameObject orb = new GameObject("Orb" + i);
          orb.transform.parent = go.transform;
          orb.transform.position = new Vector3(-450f + 150f * i, 300f, 0f);
          OrbScript script = Level.Add<OrbScript>(orb, "OrbNumber", i, "MinigameStarted", started, "Stage1", stages[0], "Stage2", stages[1], "Stage3", stages[2]);
          foreach (string sprite in new[] { "BlueFish", "GreenFish", "PinkFish", "RedFish", "YellowFish", "CheckMark" })
            Level.Fields(script, sprite, Level.Spr(sprite, orb.transform));
          Level.Fields(pond, "Orb" + i, script);
        }
        Fish[] fish = new Fish[4];
        // Fish i + 1 has colour i + 1; Fish1 and Fish3 travel from the right. Every fish is made
        // at At(0, 0, -300), (-512, -384, -300), with an 80-unit hotspot.
        for (int i = 0; i < fish.Length; i++)
          fish[i] = Level.Add<Fish>(Level.Hotspot("Fish" + (i + 1), At(0f, 0f, -300f), go, 80f),
            "FishColor", i + 1, "TravelFromRight", i % 2 == 0, "Controller", pond);
        Level.Fields(pond, "MyFish", fish, "Stage1", stages[0], "Stage2", stages[1], "Stage3", stages[2],
          "m_puzzleCompleteState", k.Done, "m_actionQueueOnCompleted", k.Queue());
        return pond;
      });
    }

    static OrbScript[] Orbs(FishScript pond) { return new[] { pond.Orb1, pond.Orb2, pond.Orb3, pond.Orb4, pond.Orb5 }; }

    /// <summary>Waits for the fish to swim into view, clear of the corner buttons.</summary>
    static void InView(Fish fish) { Level.RunUntil(() => Mathf.Abs(fish.transform.position.x) < 400f, 20f); }

    /// <summary>Clicks the fish where it swims until a click catches it (it takes no more clicks as it flies off).</summary>
    static void Catch(Fish fish)
    {
      // At most 50 tries; each try waits for the fish to be in view and clicks where it stands,
      // and the loop stops once a click has disabled its collider.
      for (int i = 0; i < 50 && fish.collider.enabled; i++)
      {
        InView(fish);
        Level.Click(fish.transform.position);
      }
      Assert.False(fish.collider.enabled);
    }

    [Fact]
    public void Z12_Fish()
    {
      FishScript pond = BuildPond();
      // The first stage is expected to be on as soon as the level plays.
      Assert.True(pond.Stage1.Value);

      // Each pass plays one stage and ends when the given flag turns on: Stage2 after the first
      // stage, Stage3 after the second, and the puzzle's Done after the third.
      foreach (StateBool stageDone in new[] { pond.Stage2, pond.Stage3, k.Done })
      {
        Host.RunSeconds(2.5f);   // the orbs rise, show the fish they want, and settle
        foreach (OrbScript orb in Orbs(pond))
        {
          // Orbs are served in order 1 to 5, each with the fish whose colour matches the fish that
          // orb currently wants.
          Catch(System.Array.Find(pond.MyFish, f => f.FishColor == orb.CurrFish));
          Host.RunSeconds(0.6f);
          // Either the orb shows its check mark, or the catch finished the stage, and the test
          // accepts both.
          Assert.True(orb.CheckMark.renderer.enabled || stageDone.Value);
        }
        Host.RunSeconds(0.6f);
        Assert.True(stageDone.Value);
      }

      // After the last stage Orb1's check mark is hidden again.
      Assert.False(pond.Orb1.CheckMark.renderer.enabled);
      k.AssertCompletedOnce(pond);
    }

    [Fact]
    public void Z12_Fish_AFishOfAnotherColourThanTheNextOrbsGetsAway()
    {
      FishScript pond = BuildPond();
      Host.RunSeconds(2.5f);

      // Any fish whose colour differs from what Orb1, the next orb, wants.
      Fish wrong = System.Array.Find(pond.MyFish, f => f.FishColor != pond.Orb1.CurrFish);
      // The wrong-catch clip is set after the build with a known name, so Playing can detect the
      // splash.
      wrong.WrongClip = new AudioClip("Splash", 1f);
      InView(wrong);
      Level.Click(wrong.transform.position);
      Assert.True(Playing("Splash"));
      Host.RunSeconds(0.6f);

      // The refused fish stays clickable, Orb1 is not satisfied and its check mark stays hidden.
      Assert.True(wrong.collider.enabled);
      Assert.False(pond.CaughtFish1);
      Assert.False(pond.Orb1.CheckMark.renderer.enabled);
    }
  }
}
