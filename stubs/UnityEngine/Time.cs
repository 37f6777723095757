// Part of the stand-in for the Unity engine: game time, advanced by the host one fixed step a frame.
namespace UnityEngine
{
  /// <summary>
  /// Fixed-step game time; realtime counts steps, not Unity's wall clock.
  /// </summary>
  public static class Time
  {
    internal static float s_time, s_realtime, s_deltaTime;
    internal static int s_frameCount;
    static float s_timeScale = 1f;

    public static float time { get { return s_time; } }
    public static float deltaTime { get { return s_deltaTime; } }
    /// <summary>
    /// Raw deltaTime, unlike Unity's smoothed value.
    /// </summary>
    public static float smoothDeltaTime { get { return s_deltaTime; } }
    public static float realtimeSinceStartup { get { return s_realtime; } }
    public static int frameCount { get { return s_frameCount; } }

    public static float timeScale
    {
      get { return s_timeScale; }
      set { s_timeScale = value < 0f ? 0f : value; }
    }

    internal static void Advance(float step)
    {
      s_frameCount++;
      s_realtime += step;
      s_deltaTime = step * s_timeScale;
      s_time += s_deltaTime;
    }

    internal static void Reset()
    {
      s_time = s_realtime = s_deltaTime = 0f;
      s_frameCount = 0;
      s_timeScale = 1f;
    }
  }
}
