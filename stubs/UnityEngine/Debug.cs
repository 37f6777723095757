// Part of the stand-in for the Unity engine: the log, printed to the console and handed to the registered log callback.
using UnityStandIn;

namespace UnityEngine
{
  public static class Debug
  {
    public static bool isDebugBuild { get { return false; } }

    public static void Log(object message) { Host.Write(LogType.Log, message); }
    public static void LogWarning(object message) { Host.Write(LogType.Warning, message); }
    public static void LogWarning(object message, Object context) { Host.Write(LogType.Warning, message); }
    public static void LogError(object message) { Host.Write(LogType.Error, message); }
    public static void LogError(object message, Object context) { Host.Write(LogType.Error, message); }
  }
}
