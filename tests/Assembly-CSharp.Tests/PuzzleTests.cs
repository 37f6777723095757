using System.Collections.Generic;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace GameTests
{
  /// <summary>
  /// The parts the puzzle tests build as a level scene holds them, laid out for a screen of 1024 x 768 units from
  /// (0, 0): a spot (x, y) of that layout stands at (x - 512, y - 384) before the start's camera, whose origin is the
  /// middle of the screen. Input goes in through the kit (Level).
  /// </summary>
  static class PuzzleScene
  {
    /// <summary>Where the spot (x, y) of the puzzles' layout stands, at depth z.</summary>
    public static Vector3 At(float x, float y, float z = 0f) { return new Vector3(x - 512f, y - 384f, z); }

    /// <summary>A queue as a scene gives one: it sets a state true, and counts its runs in another.</summary>
    public static ActionQueue Queue(StateBool sets, StateInt runs)
    {
      GameObject go = new GameObject("Queue " + sets.name);
      ActionQueue queue = go.AddComponent<ActionQueue>();
      Add<SetStateVarsAction>(go, "m_sets", new[] { new StateVariableSetter(sets), new StateVariableSetter(runs) });
      queue.m_actions.Add(go.GetComponent<SetStateVarsAction>());
      return queue;
    }

    /// <summary>A clickable object: a box collider of the given size at the layout's spot (x, y), depth z.</summary>
    public static GameObject Box(string name, float x, float y, float size = 40f, Transform parent = null, float z = 0f)
    {
      GameObject go = new GameObject(name, typeof(BoxCollider));
      go.GetComponent<BoxCollider>().size = new Vector3(size, size, 1f);
      go.transform.parent = parent;
      go.transform.position = At(x, y, z);
      return go;
    }

    /// <summary>A sprite (mesh and renderer with it) with no art, on the parent's spot.</summary>
    public static Sprite Sprite(string name, Transform parent = null)
    {
      GameObject go = new GameObject(name, typeof(Sprite));
      go.transform.parent = parent;
      go.transform.localPosition = Vector3.zero;
      return go.GetComponent<Sprite>();
    }

    public static T Add<T>(GameObject go, params object[] fields) where T : Component
    {
      T c = go.AddComponent<T>();
      Set(c, fields);
      return c;
    }

    /// <summary>Sets serialized fields by name, as a scene load does: name, value, name, value ...</summary>
    public static void Set(object target, params object[] fields)
    {
      for (int i = 0; i + 1 < fields.Length; i += 2) Host.SetField(target, (string)fields[i], fields[i + 1]);
    }

    public static GameObject Find(string name) { return GameObject.Find(name); }

    /// <summary>Where the pointer put an object: the pointer's world position comes back from the screen's pixels, to a hundredth.</summary>
    public static void AssertAt(Vector3 expected, Transform moved)
    {
      float off = (expected - moved.position).magnitude;
      Assert.True(off < 0.01f, "expected " + expected + ", was " + off + " away");
    }

    /// <summary>One frame with the mouse on the object, its button down or up.</summary>
    public static void Mouse(string name, bool down) { Level.Mouse(Level.At(name), down); }

    /// <summary>Press on one object, move while held, release on the other.</summary>
    public static void Drag(string from, string to) { Level.Drag(Level.At(from), Level.At(to)); }

    /// <summary>Runs frames until the condition holds (at most the given seconds); says whether it did.</summary>
    public static bool RunUntil(System.Func<bool> done, float seconds)
    {
      for (float t = 0f; t < seconds && !done(); t += Host.FrameStep) Host.Frame();
      return done();
    }

    /// <summary>Whether AudioManager is playing the clip of that name.</summary>
    public static bool Playing(string clip) { return Find("AudioManager One-Shot: " + clip) != null; }
  }

  public class PuzzleTests : EngineTest
  {
    readonly StateBool m_complete;
    readonly StateInt m_runs;

    public PuzzleTests()
    {
      GameSetup.Register();
      m_complete = Level.Bool("Complete");
      m_runs = Level.Int("CompletionRuns");
    }

    ActionQueue CompletionQueue() { return PuzzleScene.Queue(m_complete, m_runs); }

    /// <summary>Builds the puzzle in the first level, as its scene load does, and plays into it.</summary>
    T Build<T>(System.Func<T> build) where T : Puzzle
    {
      T puzzle = null;
      Level.FirstLevel(node => puzzle = build());
      Level.Play();
      return puzzle;
    }

    /// <summary>The completion queue ran once, and the puzzle no longer takes input.</summary>
    void AssertCompletedOnce(Puzzle puzzle)
    {
      Host.RunFrames(5);
      Assert.True(m_complete.Value);
      Assert.Equal(1, m_runs.Value);
      Assert.False(puzzle.Active);
      Assert.False(puzzle.CanBeActive);
      Assert.Empty(Host.Exceptions);
    }

    // Z1: lift the lid and put it on the jar. ----------------------------------------------------------------------

    AssemblyPuzzle BuildAssembly(StateBool effect, System.Action<AssemblyReaction> scene = null)
    {
      return Build(() =>
      {
        AssemblyPart lid = PuzzleScene.Add<AssemblyPart>(PuzzleScene.Box("Lid", 200f, 200f), "m_states", new PartState[0], "m_canLift", true);
        AssemblyPart jar = PuzzleScene.Add<AssemblyPart>(PuzzleScene.Box("Jar", 600f, 200f), "m_states", new PartState[0]);
        AssemblyReaction reaction = new AssemblyReaction { m_activatedPart = jar, m_heldPart = lid, m_requirements = new StateBool[0], m_effect = effect };
        if (scene != null) scene(reaction);
        return PuzzleScene.Add<AssemblyPuzzle>(new GameObject("Assembly"), "m_missingStates", new StateBool[0],
          "m_completeStateVar", m_complete, "m_parts", new[] { lid, jar }, "m_reactions", new[] { reaction },
          "m_actionQueueOnCompleted", CompletionQueue());
      });
    }

    [Fact]
    public void Z1_Assembly()
    {
      StateBool lidOn = Level.Bool("LidOn");
      AssemblyPuzzle puzzle = BuildAssembly(lidOn);
      Assert.True(puzzle.Active);

      PuzzleScene.Drag("Lid", "Jar");

      Assert.True(lidOn.Value);
      Assert.Null(puzzle.Held);
      Assert.Equal(PuzzleScene.At(200f, 200f), PuzzleScene.Find("Lid").transform.position);
      AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z1_Assembly_AReactionWhoseRequirementIsUnmetRunsItsFailQueue()
    {
      StateBool lidOn = Level.Bool("LidOn"), jarEmpty = Level.Bool("JarEmpty"), failed = Level.Bool("Failed");
      StateInt fails = Level.Int("Fails");
      AssemblyPuzzle puzzle = BuildAssembly(lidOn, r =>
      {
        r.m_requirements = new[] { jarEmpty };
        r.m_failLaunch = PuzzleScene.Queue(failed, fails);
      });

      PuzzleScene.Drag("Lid", "Jar");
      Host.RunFrames(2);
      Assert.Equal(1, fails.Value);
      Assert.False(lidOn.Value);
      Assert.False(m_complete.Value);

      jarEmpty.Value = true;
      PuzzleScene.Drag("Lid", "Jar");
      Assert.True(lidOn.Value);
      AssertCompletedOnce(puzzle);
    }

    // Z2: roll the ball along the track to the win spot. -----------------------------------------------------------

    [Fact]
    public void Z2_Barrel()
    {
      StateInt ballSpot = Level.Int("BallSpot"), lidAngle = Level.Int("LidAngle");
      StateBool initted = Level.Bool("BarrelInitted");
      BarrelParentPuzzle puzzle = Build(() =>
      {
        GameObject go = new GameObject("Barrel");
        BarrelSpot[] spots = new BarrelSpot[3];
        for (int i = 2; i >= 0; i--)
        {
          spots[i] = new GameObject("Spot" + (i + 1)).AddComponent<BarrelSpot>();
          spots[i].transform.position = PuzzleScene.At(200f + 200f * i, 300f);
          PuzzleScene.Set(spots[i], "m_id", i + 1, "m_next0Spot", i < 2 ? spots[i + 1] : null);
        }
        GameObject lid = PuzzleScene.Box("Lid", 800f, 600f, 100f, go.transform);
        BarrelBall ball = PuzzleScene.Add<BarrelBall>(PuzzleScene.Box("Ball", 0f, 0f, 40f, go.transform, -1f), "m_parentPuzzle", null,
          "m_defaultSpot", spots[0], "m_ballStateVar", ballSpot, "m_lidObject", lid, "m_sceneObject", go, "m_speed", 400, "m_renderer", new Renderer[0]);
        BarrelLid barrelLid = PuzzleScene.Add<BarrelLid>(lid, "m_lidStateVar", lidAngle, "m_renderer", new Renderer[0]);
        BarrelParentPuzzle barrel = PuzzleScene.Add<BarrelParentPuzzle>(go, "m_missingStates", new StateBool[0],
          "m_completeStateVar", m_complete, "m_isInitted", initted, "m_winId", 3,
          "m_ball", ball, "m_lid", barrelLid, "m_spots", spots, "m_actionQueueOnCompleted", CompletionQueue());
        PuzzleScene.Set(ball, "m_parentPuzzle", barrel);
        PuzzleScene.Set(barrelLid, "m_parentPuzzle", barrel);
        return barrel;
      });
      Assert.Equal(1, ballSpot.Value);
      Assert.Equal(PuzzleScene.At(200f, 300f, -1f), PuzzleScene.Find("Ball").transform.position);

      Level.Click("Ball");
      Assert.True(PuzzleScene.RunUntil(() => m_complete.Value, 3f));
      Assert.Equal(3, ballSpot.Value);
      Assert.Equal(PuzzleScene.At(600f, 300f, -1f), PuzzleScene.Find("Ball").transform.position);
      AssertCompletedOnce(puzzle);
    }

    // Z3: turn the disc, raise the guardian the boss's staff shows, strike the boss with it. ----------------------

    BattleController BuildBattle()
    {
      List<StateBool> used = new List<StateBool>();
      for (int i = 0; i < 5; i++) used.Add(Level.Bool("GuardianUsed" + i));
      StateInt staff = Level.Int("BossStaff");
      return Build(() =>
      {
        GameObject go = new GameObject("Battle");
        BattleController battle = go.AddComponent<BattleController>();
        Transform ring = new GameObject("Ring").transform;
        ring.parent = go.transform;
        ring.position = PuzzleScene.At(512f, 300f);
        List<BattleGuardians> guardians = new List<BattleGuardians>();
        for (int i = 0; i < 5; i++)
        {
          GameObject g = new GameObject("Guardian" + i);
          g.transform.parent = ring;
          BattleGuardians guardian = PuzzleScene.Add<BattleGuardians>(g, "Controller", battle, "SpriteTrans", PuzzleScene.Sprite("Sprite", g.transform).transform);
          PuzzleScene.Add<BattleGuardianInput>(PuzzleScene.Box("GuardianInput" + i, 0f, 0f, 60f, g.transform), "Parent", guardian);
          guardians.Add(guardian);
        }
        PuzzleScene.Add<BattleRotate>(PuzzleScene.Box("TurnLeft", 900f, 150f, 40f, go.transform), "Controller", battle, "Clockwise", false);
        PuzzleScene.Add<BattleRotate>(PuzzleScene.Box("TurnRight", 100f, 150f, 40f, go.transform), "Controller", battle, "Clockwise", true);
        GameObject boss = PuzzleScene.Box("Boss", 512f, 650f, 150f, go.transform);
        SpriteSequence strike = ScriptableObject.CreateInstance<SpriteSequence>();
        strike.sprites = new SpriteUV[1];
        PuzzleScene.Add<BattleBoss>(boss, "Controller", battle, "Flash", boss.AddComponent<Animation>(),
          "Strike", PuzzleScene.Add<SpriteAnimation>(boss, "m_sequence", strike));
        PuzzleScene.Set(battle, "Disc", new GameObject("Disc").transform, "GuardiansUsed", used, "Guardians", guardians,
          "Boss", boss.GetComponent<BattleBoss>(), "BossStaff", staff, "xRadius", 300f, "yRadius", 150f,
          "m_puzzleCompleteState", m_complete, "m_actionQueueOnCompleted", CompletionQueue());
        return battle;
      });
    }

    /// <summary>The guardian facing the boss: the disc stands at 72 degrees times its index.</summary>
    static int Facing(BattleController battle) { return Mathf.RoundToInt(battle.Disc.localEulerAngles.z / 72f) % 5; }

    [Fact]
    public void Z3_Battle()
    {
      HostRandom.SetSeed(3);
      BattleController battle = BuildBattle();
      Assert.Equal(3, battle.BossStaff.Value);

      for (int tries = 0; tries < 200 && !m_complete.Value; tries++)
      {
        int staff = battle.BossStaff.Value;
        if (battle.GuardiansUsed[staff].Value)
          Host.RunSeconds(0.5f);   // the staff moves on to an unused guardian every 7 s
        else if (Facing(battle) != staff)
        {
          Level.Click("TurnLeft");
          Host.RunSeconds(3f);
        }
        else
          PuzzleScene.Drag("GuardianInput" + staff, "Boss");
      }

      Assert.True(battle.GuardiansUsed.TrueForAll(u => u.Value));
      Assert.False(PuzzleScene.Find("Boss").collider.enabled);
      AssertCompletedOnce(battle);
    }

    [Fact]
    public void Z3_Battle_AStrikeWithAnotherGuardianThanTheStaffsIsRefused()
    {
      BattleController battle = BuildBattle();
      Assert.Equal(0, Facing(battle));
      Assert.Equal(3, battle.BossStaff.Value);

      PuzzleScene.Mouse("GuardianInput0", true);
      PuzzleScene.Mouse("Boss", true);
      Assert.True(battle.CanAttack());
      PuzzleScene.AssertAt(PuzzleScene.At(512f, 650f, -900f), battle.Guardians[0].SpriteTrans);
      PuzzleScene.Mouse("Boss", false);

      Assert.False(battle.GuardiansUsed[0].Value);
      Assert.False(battle.CanAttack());
      Assert.Equal(Vector3.zero, battle.Guardians[0].SpriteTrans.localPosition);
    }

    // Z4: carry each book to its spot on the shelf. ---------------------------------------------------------------

    BookshelfPuzzle BuildBookshelf()
    {
      return Build(() =>
      {
        BookshelfBook[] books = new BookshelfBook[2];
        BookshelfSpot[] spots = new BookshelfSpot[2];
        for (int i = 0; i < 2; i++)
        {
          GameObject spot = PuzzleScene.Box("Spot" + i, 300f + 400f * i, 600f);
          spots[i] = PuzzleScene.Add<BookshelfSpot>(spot, "m_sprite", PuzzleScene.Sprite("Shelved" + i, spot.transform));
          GameObject book = PuzzleScene.Box("Book" + i, 300f + 400f * i, 150f);
          books[i] = PuzzleScene.Add<BookshelfBook>(book, "m_correctSpot", spots[i], "m_sprite", PuzzleScene.Sprite("Pile" + i, book.transform));
        }
        return PuzzleScene.Add<BookshelfPuzzle>(PuzzleScene.Box("Bookshelf", 512f, 384f, 1000f, null, 10f),
          "m_puzzleCompleteState", m_complete, "m_books", books, "m_spots", spots, "m_spotClickSubtitles", new SubtitledAudio[0],
          "m_pickupSounds", new AudioClip[0], "m_goodUseSounds", new AudioClip[0], "m_badUseSounds", new AudioClip[0],
          "m_actionQueueOnCompleted", CompletionQueue());
      });
    }

    [Fact]
    public void Z4_Bookshelf()
    {
      BookshelfPuzzle puzzle = BuildBookshelf();

      PuzzleScene.Drag("Book0", "Spot0");
      Assert.True(PuzzleScene.Find("Spot0").GetComponent<BookshelfSpot>().BookInPlace);
      Assert.False(PuzzleScene.Find("Book0").collider.enabled);
      Assert.False(m_complete.Value);
      PuzzleScene.Drag("Book1", "Spot1");

      Assert.True(PuzzleScene.Find("Spot1").GetComponent<BookshelfSpot>().BookInPlace);
      AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z4_Bookshelf_ABookDroppedOnAnotherSpotGoesBack()
    {
      BookshelfPuzzle puzzle = BuildBookshelf();

      PuzzleScene.Mouse("Book0", true);
      PuzzleScene.Mouse("Spot1", true);
      Assert.Equal(PuzzleScene.Find("Book0").GetComponent<BookshelfBook>(), puzzle.SelectedBook);
      PuzzleScene.AssertAt(PuzzleScene.At(700f, 600f, -100f), PuzzleScene.Find("Shelved0").transform);
      PuzzleScene.Mouse("Spot1", false);

      Assert.False(PuzzleScene.Find("Spot0").GetComponent<BookshelfSpot>().BookInPlace);
      Assert.False(PuzzleScene.Find("Spot1").GetComponent<BookshelfSpot>().BookInPlace);
      Assert.Null(puzzle.SelectedBook);
      Assert.Equal(PuzzleScene.At(300f, 600f), PuzzleScene.Find("Shelved0").transform.position);
    }

    // Z5: drag the toothpick stack onto the grid cell that wants a toothpick. --------------------------------------

    BridgePuzzle BuildBridge(params BridgePieceType[] cells)
    {
      return Build(() =>
      {
        BridgePieceHotspot[] hotspots = new BridgePieceHotspot[cells.Length];
        for (int x = 0; x < cells.Length; x++)
          hotspots[x] = PuzzleScene.Add<BridgePieceHotspot>(PuzzleScene.Box("Cell" + x, 400f + 100f * x, 400f, 90f, null, -5f),
            "m_gridX", x, "m_targetPieceType", cells[x]);
        GameObject stack = PuzzleScene.Box("Toothpicks", 200f, 150f, 60f);
        stack.AddComponent<MeshRenderer>();
        BridgePieceDefinition piece = PuzzleScene.Add<BridgePieceDefinition>(stack, "m_pieceID", BridgePieceID.MarshmallowWithToothpicks,
          "m_numPieces", 1, "m_quantityText", new GameObject("Count").AddComponent<PixelCorrectSpriteText>());
        BridgePuzzle bridge = PuzzleScene.Add<BridgePuzzle>(new GameObject("Bridge"), "m_puzzleCompleteState", m_complete,
          "m_playfieldWidth", cells.Length, "m_playfieldHeight", 1, "m_pieceDefinitions", new[] { piece }, "m_pieceHotspots", hotspots,
          "m_actionQueueOnCompleted", CompletionQueue());
        PuzzleScene.Add<BridgePuzzleReset>(PuzzleScene.Box("Reset", 900f, 150f), "m_puzzle", bridge);
        return bridge;
      });
    }

    static bool Placed(string cell) { return PuzzleScene.Find(cell).GetComponent<BridgePieceHotspot>().Placed; }

    [Fact]
    public void Z5_Bridge()
    {
      BridgePuzzle puzzle = BuildBridge(BridgePieceType.ToothpickV, BridgePieceType.Empty);

      PuzzleScene.Drag("Toothpicks", "Cell0");

      Assert.True(Placed("Cell0"));
      Assert.False(PuzzleScene.Find("Toothpicks").renderer.enabled);
      Assert.Equal(PuzzleScene.At(200f, 150f), PuzzleScene.Find("Toothpicks").transform.position);
      AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z5_Bridge_APieceOnACellOfAnotherTypeIsRefusedAndResetRestoresTheStack()
    {
      BuildBridge(BridgePieceType.ToothpickV, BridgePieceType.ToothpickH);

      PuzzleScene.Drag("Toothpicks", "Cell1");
      Assert.False(Placed("Cell1"));
      Assert.True(PuzzleScene.Find("Toothpicks").renderer.enabled);
      PuzzleScene.AssertAt(PuzzleScene.At(500f, 400f), PuzzleScene.Find("Toothpicks").transform);   // still held

      Level.Click("Cell0");
      Assert.True(Placed("Cell0"));
      Assert.False(PuzzleScene.Find("Toothpicks").renderer.enabled);

      Level.Click("Reset");
      Assert.False(Placed("Cell0"));
      Assert.True(PuzzleScene.Find("Toothpicks").renderer.enabled);
      Assert.False(m_complete.Value);
    }

    // Z6: click the clock face while the pendulum swings through the shown target. ---------------------------------

    static readonly Dictionary<ClockParentPuzzle.TARGETS, float> s_swing = new Dictionary<ClockParentPuzzle.TARGETS, float>
    {
      { ClockParentPuzzle.TARGETS.TRIANGLE, 10f }, { ClockParentPuzzle.TARGETS.CIRCLE, 330f }
    };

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
          targets.Add(PuzzleScene.Add<ClockTarget>(new GameObject(kind.ToString(), typeof(MeshRenderer)), "m_stateVar", hit[kind], "m_target", kind));
        PuzzleScene.Set(clock, "m_missingStates", new StateBool[0], "m_completeStateVar", m_complete,
          "m_isInitted", initted, "m_targets", targets.ToArray(), "WrongTarget", new AudioClip("Miss", 1f),
          "m_pendulum", PuzzleScene.Add<ClockPendulum>(new GameObject("Pendulum"), "m_parentPuzzle", clock),
          "m_clockFace", PuzzleScene.Add<ClockFaceButton>(PuzzleScene.Box("Face", 512f, 384f, 300f), "m_parentPuzzle", clock, "m_renderer", new Renderer[0]),
          "m_actionQueueOnCompleted", CompletionQueue());
        return clock;
      });
    }

    /// <summary>The target shown once the swap is over (faded in to half alpha).</summary>
    static ClockTarget Shown(ClockParentPuzzle clock)
    {
      ClockTarget[] targets = System.Array.ConvertAll(new[] { "TRIANGLE", "CIRCLE" }, n => PuzzleScene.Find(n).GetComponent<ClockTarget>());
      ClockTarget shown = null;
      PuzzleScene.RunUntil(() => !clock.IsBusy() && (shown = System.Array.Find(targets, t => t.renderer.material.color.a == 0.5f)) != null, 2f);
      Assert.NotNull(shown);
      return shown;
    }

    static void Swing(float angle) { PuzzleScene.Find("Pendulum").transform.eulerAngles = new Vector3(0f, 0f, angle); }

    [Fact]
    public void Z6_Clock()
    {
      ClockParentPuzzle puzzle = BuildClock();

      for (int round = 0; round < 2; round++)
      {
        ClockTarget shown = Shown(puzzle);
        Swing(s_swing[shown.GetTarget()]);   // the pendulum's animation
        Level.Click("Face");
        Assert.True(shown.IsWin());
      }

      Host.RunSeconds(0.5f);
      AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z6_Clock_AClickOutsideTheTargetsSwingMisses()
    {
      ClockParentPuzzle puzzle = BuildClock();

      ClockTarget shown = Shown(puzzle);
      Swing(180f);
      Level.Click("Face");

      Assert.True(PuzzleScene.Playing("Miss"));
      Assert.False(shown.IsWin());
      Assert.False(Shown(puzzle).IsWin());
      Assert.True(puzzle.Active);
    }

    // Z7: repeat the pattern of collar lights, one step longer each round. -----------------------------------------

    CollarController BuildCollar()
    {
      return Build(() =>
      {
        CollarController collar = new GameObject("Collar").AddComponent<CollarController>();
        List<CollarHotspot> pieces = new List<CollarHotspot>();
        for (int i = 0; i < 2; i++)
        {
          GameObject piece = PuzzleScene.Box("Piece" + i, 300f + 400f * i, 400f);
          pieces.Add(PuzzleScene.Add<CollarHotspot>(piece, "Controller", collar, "Position", i, "PieceSprite", PuzzleScene.Sprite("Light" + i, piece.transform)));
        }
        PuzzleScene.Set(collar, "CollarPieces", pieces, "CallOrder", new List<int> { 0, 1 },
          "m_puzzleCompleteState", m_complete, "m_actionQueueOnCompleted", CompletionQueue());
        return collar;
      });
    }

    /// <summary>Watches the pattern (input is locked while it plays), then presses the pieces in turn.</summary>
    static void WatchAndRepeat(CollarController collar, params int[] presses)
    {
      Assert.True(PuzzleScene.RunUntil(() => collar.Locked, 1f));
      Assert.True(PuzzleScene.RunUntil(() => !collar.Locked, 5f));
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

      WatchAndRepeat(collar, 0);
      Assert.False(m_complete.Value);
      WatchAndRepeat(collar, 0, 1);

      AssertCompletedOnce(collar);
    }

    [Fact]
    public void Z7_Collar_AWrongPressStartsThePatternOver()
    {
      CollarController collar = BuildCollar();

      WatchAndRepeat(collar, 0);
      WatchAndRepeat(collar, 1);
      Assert.True(PuzzleScene.RunUntil(() => !collar.Locked, 2f));
      // Back to a one-step round: the first piece ends it, then the two-step pattern is shown again.
      Level.Click("Piece0");
      Host.RunSeconds(0.25f);
      Assert.False(m_complete.Value);
      WatchAndRepeat(collar, 0, 1);
      AssertCompletedOnce(collar);
    }

    // Z8: click the tile the prompt names; each right answer lights a light. ---------------------------------------

    DoorParentPuzzle BuildDoor()
    {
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
          question.text = "Question" + i;
          tiles[i] = PuzzleScene.Add<DoorTile>(PuzzleScene.Box("Tile" + i, 200f + 300f * i, 400f, 100f), "m_parentPuzzle", door,
            "m_tileStateBool", won[i], "m_question", question, "m_renderer", new Renderer[0],
            "m_wrongSprite", new GameObject("Wrong" + i, typeof(MeshRenderer)), "m_winSprite", new GameObject("Won" + i, typeof(MeshRenderer)),
            "CorrectSound", new AudioClip("Right" + i, 1f), "IncorrectSound", new AudioClip("Wrong" + i, 1f));
        }
        DoorLight[] lights = new DoorLight[2];
        for (int i = 0; i < lights.Length; i++)
          lights[i] = PuzzleScene.Add<DoorLight>(new GameObject("Light" + i, typeof(MeshRenderer)), "m_isWinStateVar", lit[i]);
        PuzzleScene.Set(door, "m_missingStates", new StateBool[0], "m_completeStateVar", m_complete,
          "m_isInitted", initted, "m_tiles", tiles, "m_currentTileStateVar", prompt,
          "m_textSprite", new GameObject("Prompt").AddComponent<PixelCorrectSpriteText>(), "m_lights", lights,
          "m_actionQueueOnCompleted", CompletionQueue());
        return door;
      });
    }

    /// <summary>The tile the prompt asks for, once the new prompt has faded in.</summary>
    static string Asked(DoorParentPuzzle door)
    {
      SpriteText prompt = PuzzleScene.Find("Prompt").GetComponent<SpriteText>();
      Assert.True(PuzzleScene.RunUntil(() => !door.IsSwappingTile && prompt.renderer.material.color.a == 1f, 3f));
      return "Tile" + prompt.Text.Substring("Question".Length);
    }

    static bool Lit(int light) { return PuzzleScene.Find("Light" + light).GetComponent<DoorLight>().Win; }

    static bool Won(string tile) { return PuzzleScene.Find(tile).GetComponent<DoorTile>().IsWin(); }

    [Fact]
    public void Z8_Door()
    {
      DoorParentPuzzle puzzle = BuildDoor();

      Level.Click(Asked(puzzle));
      Assert.True(Lit(0));
      Assert.False(Lit(1));
      Level.Click(Asked(puzzle));

      Assert.True(Lit(1));
      AssertCompletedOnce(puzzle);
    }

    [Fact]
    public void Z8_Door_AWrongTilePutsOutTheLightsAndClearsTheTiles()
    {
      DoorParentPuzzle puzzle = BuildDoor();

      string right = Asked(puzzle);
      Level.Click(right);
      Assert.True(Won(right));
      string asked = Asked(puzzle);
      Level.Click(System.Array.Find(new[] { "Tile0", "Tile1", "Tile2" }, t => t != asked && t != right));
      Host.Frame();

      Assert.False(Lit(0));
      Assert.False(Won(right));
      Assert.NotEqual(asked, Asked(puzzle));
      Assert.True(puzzle.Active);

      // The cleared tile still answers with its sound, right or wrong.
      Level.Click(right);
      string n = right.Substring("Tile".Length);
      Assert.True(PuzzleScene.Playing("Right" + n) || PuzzleScene.Playing("Wrong" + n));
    }

    // Z9: paint every section of the dragon. ------------------------------------------------------------------------

    /// <summary>Section0 also paints Section1 (its connection); Colour1 and Colour2 are the paint pots.</summary>
    [Fact]
    public void Z9_DragonPaint()
    {
      DragonPaintController dragon = Build(() =>
      {
        DragonPaintController d = new GameObject("Dragon").AddComponent<DragonPaintController>();
        DragonPaintSection[] sections = new DragonPaintSection[3];
        for (int i = 0; i < sections.Length; i++)
        {
          GameObject box = PuzzleScene.Box("Section" + i, 200f + 300f * i, 500f);
          sections[i] = PuzzleScene.Add<DragonPaintSection>(box, "Controller", d, "ScaleSection", PuzzleScene.Sprite("Scales" + i, box.transform),
            "Connections", new DragonPaintSection[0]);
        }
        sections[0].Connections = new[] { sections[1] };
        for (int c = 1; c <= 2; c++)
          PuzzleScene.Add<DragonPaintColor>(PuzzleScene.Box("Colour" + c, 300f * c, 150f), "m_controller", d, "m_color", c);
        PuzzleScene.Set(d, "AllSections", sections, "m_puzzleCompleteState", m_complete, "m_actionQueueOnCompleted", CompletionQueue());
        return d;
      });
      DragonPaintSection[] s = dragon.AllSections;
      Assert.True(dragon.Active);

      Level.Click("Section0");
      Assert.Equal(0, s[0].CurrentColor);
      Assert.False(s[0].ScaleSection.renderer.enabled);

      Level.Click("Colour1");
      Level.Click("Section0");
      Assert.Equal(new[] { 1, 1, 0 }, System.Array.ConvertAll(s, x => x.CurrentColor));
      Assert.True(s[1].ScaleSection.renderer.enabled);
      Assert.True(dragon.Active);

      Level.Click("Colour2");
      Level.Click("Section2");
      Assert.Equal(new[] { 1, 1, 2 }, System.Array.ConvertAll(s, x => x.CurrentColor));
      AssertCompletedOnce(dragon);

      // Once won, the sections take no more paint.
      Level.Click("Section0");
      Assert.Equal(1, s[0].CurrentColor);
    }

    // Z10: put each key in its drawer slot and try them. ------------------------------------------------------------

    DrawerController BuildDrawers(StateBool halfClosed)
    {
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
          slots.Add(PuzzleScene.Add<DrawerHotspot>(PuzzleScene.Box("Slot" + i, 300f + 400f * i, 500f), "Controller", drawers,
            "KeyInt", slotKey[i], "CorrectKey", i));
          GameObject key = PuzzleScene.Box("Key" + i, 300f + 400f * i, 200f);
          keys.Add(PuzzleScene.Add<DrawerKey>(key, "Controller", drawers, "Used", keyUsed[i],
            "Key", PuzzleScene.Sprite("KeySprite" + i, key.transform).transform, "KeyID", i));
        }
        PuzzleScene.Add<DrawerTry>(PuzzleScene.Box("Try", 512f, 150f), "Controller", drawers);
        PuzzleScene.Set(drawers, "DrawerHotspots", slots, "DrawerKeys", keys, "HalfClosed", halfClosed,
          "FailQueue", PuzzleScene.Queue(halfClosed, fails), "m_puzzleCompleteState", m_complete,
          "m_actionQueueOnCompleted", CompletionQueue());
        return drawers;
      });
    }

    [Fact]
    public void Z10_Drawer()
    {
      DrawerController drawers = BuildDrawers(Level.Bool("HalfClosed"));

      for (int i = 0; i < 2; i++)
      {
        Level.Click("Key" + i);
        Assert.Equal(drawers.DrawerKeys[i], drawers.SelectedKey);
        Level.Click("Slot" + i);
        Assert.Equal(i, drawers.DrawerHotspots[i].KeyInt.Value);
        Assert.True(drawers.DrawerKeys[i].Used.Value);
      }
      Level.Click("Try");

      AssertCompletedOnce(drawers);
    }

    [Fact]
    public void Z10_Drawer_AWrongKeyRunsTheFailQueueWhichBlocksInput()
    {
      StateBool halfClosed = Level.Bool("HalfClosed");
      DrawerController drawers = BuildDrawers(halfClosed);

      Level.Click("Key0");
      Level.Click("Slot1");
      Level.Click("Try");
      Host.RunFrames(5);

      Assert.True(halfClosed.Value);
      Assert.False(m_complete.Value);
      Level.Click("Key1");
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
          GameObject tile = PuzzleScene.Box("Face" + i, 300f + 400f * i, 400f, 150f);
          tile.AddComponent<Sprite>();
          tiles.Add(PuzzleScene.Add<FacesHotspot>(tile, "Controller", f, "StartPos", 0, "TargetPos", i + 1,
            "Pieces", new List<SpriteUV>(new SpriteUV[3]), "PiecesGlows", new List<SpriteUV>(new SpriteUV[3]),
            "GlowSprite", PuzzleScene.Sprite("Glow" + i, tile.transform)));
        }
        PuzzleScene.Set(f, "FacePieces", tiles, "m_puzzleCompleteState", m_complete, "m_actionQueueOnCompleted", CompletionQueue());
        return f;
      });

      Level.Click("Face0");
      Level.Click("Face1");
      Host.RunSeconds(0.3f);
      Assert.False(m_complete.Value);
      Level.Click("Face1");
      Host.RunSeconds(0.3f);

      Assert.True(faces.FacePieces.TrueForAll(f => f.Complete()));
      AssertCompletedOnce(faces);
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
        for (int i = 1; i <= 5; i++)
        {
          GameObject orb = new GameObject("Orb" + i);
          orb.transform.parent = go.transform;
          orb.transform.position = new Vector3(-450f + 150f * i, 300f, 0f);
          OrbScript script = PuzzleScene.Add<OrbScript>(orb, "OrbNumber", i, "MinigameStarted", started, "Stage1", stages[0], "Stage2", stages[1], "Stage3", stages[2]);
          foreach (string sprite in new[] { "BlueFish", "GreenFish", "PinkFish", "RedFish", "YellowFish", "CheckMark" })
            PuzzleScene.Set(script, sprite, PuzzleScene.Sprite(sprite, orb.transform));
          PuzzleScene.Set(pond, "Orb" + i, script);
        }
        Fish[] fish = new Fish[4];
        for (int i = 0; i < fish.Length; i++)
          fish[i] = PuzzleScene.Add<Fish>(PuzzleScene.Box("Fish" + (i + 1), 0f, 0f, 80f, go.transform, -300f),
            "FishColor", i + 1, "TravelFromRight", i % 2 == 0, "Controller", pond);
        PuzzleScene.Set(pond, "MyFish", fish, "Stage1", stages[0], "Stage2", stages[1], "Stage3", stages[2],
          "m_puzzleCompleteState", m_complete, "m_actionQueueOnCompleted", CompletionQueue());
        return pond;
      });
    }

    static OrbScript[] Orbs(FishScript pond) { return new[] { pond.Orb1, pond.Orb2, pond.Orb3, pond.Orb4, pond.Orb5 }; }

    /// <summary>Waits for the fish to swim into view, clear of the corner buttons.</summary>
    static void InView(Fish fish) { Assert.True(PuzzleScene.RunUntil(() => Mathf.Abs(fish.transform.position.x) < 400f, 20f)); }

    /// <summary>Clicks the fish where it swims until a click catches it (it takes no more clicks as it flies off).</summary>
    static void Catch(Fish fish)
    {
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
      Assert.True(pond.Stage1.Value);

      foreach (StateBool stageDone in new[] { pond.Stage2, pond.Stage3, m_complete })
      {
        Host.RunSeconds(2.5f);   // the orbs rise, show the fish they want, and settle
        foreach (OrbScript orb in Orbs(pond))
        {
          Catch(System.Array.Find(pond.MyFish, f => f.FishColor == orb.CurrFish));
          Host.RunSeconds(0.6f);
          Assert.True(orb.CheckMark.renderer.enabled || stageDone.Value);
        }
        Host.RunSeconds(0.6f);
        Assert.True(stageDone.Value);
      }

      Assert.False(pond.Orb1.CheckMark.renderer.enabled);
      AssertCompletedOnce(pond);
    }

    [Fact]
    public void Z12_Fish_AFishOfAnotherColourThanTheNextOrbsGetsAway()
    {
      FishScript pond = BuildPond();
      Host.RunSeconds(2.5f);

      Fish wrong = System.Array.Find(pond.MyFish, f => f.FishColor != pond.Orb1.CurrFish);
      wrong.WrongClip = new AudioClip("Splash", 1f);
      InView(wrong);
      Level.Click(wrong.transform.position);
      Assert.True(PuzzleScene.Playing("Splash"));
      Host.RunSeconds(0.6f);

      Assert.True(wrong.collider.enabled);
      Assert.False(pond.CaughtFish1);
      Assert.False(pond.Orb1.CheckMark.renderer.enabled);
    }
  }
}
