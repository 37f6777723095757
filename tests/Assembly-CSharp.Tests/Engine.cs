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
}
