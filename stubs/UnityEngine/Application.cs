// Part of the stand-in for the Unity engine: Application (level loading, quitting, paths, URLs, log callback).
using System;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
  public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

  public static class Application
  {
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    internal static string s_loadedLevelName = string.Empty;
    internal static int s_loadedLevel;
    internal static string s_persistentDataPath;
    internal static LogCallback s_logCallback;

    public static bool isPlaying { get { return true; } }
    public static bool isEditor { get { return false; } }
    public static bool isLoadingLevel { get { return Host.PendingLevel != null; } }
    public static string loadedLevelName { get { return s_loadedLevelName; } }
    public static bool runInBackground { get; set; }
    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Always reports LinuxPlayer whatever machine runs the program, unlike Unity, which reports
    /// the platform the player actually runs on.
    /// </summary>
    public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

    internal static NetworkReachability s_internetReachability;

    /// <summary>No network here: the stand-in reports none, unless the host says otherwise (Host.InternetReachability).</summary>
    public static NetworkReachability internetReachability { get { return s_internetReachability; } }

    public static string dataPath { get { return Host.AssetsPath; } }
    public static string streamingAssetsPath { get { return Path.Combine(Host.AssetsPath, "StreamingAssets"); } }

    public static string persistentDataPath
    {
      get
      {
        // Unity gives a fixed folder for each platform; here the folder comes from
        // UNITY_PERSISTENT_DATA_PATH or a per-user folder under the temp path, and it is created
        // on every read.
        if (s_persistentDataPath == null)
          s_persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.UserName);
        Directory.CreateDirectory(s_persistentDataPath);
        return s_persistentDataPath;
      }
    }

    public static void LoadLevel(string name) { Host.RequestLevel(name); }

    public static void Quit() { Host.RequestQuit(); }

    public static void OpenURL(string url) { Host.OpenURL(url); }

    public static void RegisterLogCallback(LogCallback handler) { s_logCallback = handler; }
  }

  /// <summary>Preferences kept in a text file in persistentDataPath.</summary>
  public static class PlayerPrefs
  {
    static System.Collections.Generic.Dictionary<string, string> s_values;

    static string File { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

    static System.Collections.Generic.Dictionary<string, string> Values
    {
      get
      {
        if (s_values == null)
        {
          s_values = new System.Collections.Generic.Dictionary<string, string>();
          if (System.IO.File.Exists(File))
            foreach (string line in System.IO.File.ReadAllLines(File))
            {
              int tab = line.IndexOf('\t');
              if (tab > 0) s_values[line.Substring(0, tab)] = line.Substring(tab + 1);
            }
        }
        return s_values;
      }
    }

    internal static void Reset() { s_values = null; }

    public static int GetInt(string key) { string v; return Values.TryGetValue(key, out v) && int.TryParse(v, out int i) ? i : 0; }

    /// <summary>
    /// Rewrites the whole file on every SetInt, while Unity writes PlayerPrefs to disk only on Save
    /// or when quitting.
    /// </summary>
    public static void SetInt(string key, int value) { Values[key] = value.ToString(); Save(); }

    public static void Save()
    {
      System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
      foreach (var pair in Values) lines.Add(pair.Key + "\t" + pair.Value);
      System.IO.File.WriteAllLines(File, lines);
    }
  }
}
