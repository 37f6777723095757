using System.IO;
using UnityEngine;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
  /// <summary>Shared set-up: a fresh stand-in engine with its own persistent folder for every test.</summary>
  public abstract class EngineTest
  {
    /// <summary>The game's statics are recorded before any game code runs, so that each test starts as a fresh process.</summary>
    [System.Runtime.CompilerServices.ModuleInitializer]
    internal static void CaptureStatics() { ProcessStatics.Capture(); }

    protected readonly string m_dataPath;

    protected EngineTest()
    {
      m_dataPath = Path.Combine(Path.GetTempPath(), "game-tests", System.Guid.NewGuid().ToString("N"));
      Host.Echo = false;
      Host.Reset(m_dataPath);
      ProcessStatics.Restore();
    }

    protected static GameObject Make(string name, params System.Type[] components)
    {
      return new GameObject(name, components);
    }
  }

  /// <summary>Objects the level and puzzle test scenes share.</summary>
  static class SceneBase
  {
    /// <summary>The orthographic main camera looking +z from the point: one world unit per screen pixel.</summary>
    public static Camera MainCamera(float x = 0f, float y = 0f, float z = -10f)
    {
      GameObject go = new GameObject("Main Camera");
      go.tag = "MainCamera";
      go.transform.position = new Vector3(x, y, z);
      Camera camera = go.AddComponent<Camera>();
      camera.orthographicSize = Screen.height / 2f;
      return camera;
    }

    /// <summary>
    /// What a puzzle scene holds besides its puzzle: a state manager with no variables, the skippable lockout,
    /// HybridInput and the main camera at z -1000 (seeing to z 1000).
    /// </summary>
    public static void Puzzle(float cameraX, float cameraY)
    {
      new GameObject("StateManager", typeof(StateManager)).GetComponent<StateManager>().m_allVars = new StateVariable[0];
      new GameObject("SkippableLockout", typeof(SkippableLockout));
      new GameObject("Input", typeof(HybridInput));
      MainCamera(cameraX, cameraY, -1000f).farClipPlane = 2000f;
    }
  }
}
