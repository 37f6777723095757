// Part of the stand-in for the Unity engine: the host's part - the frame loop, the MonoBehaviour messages and coroutines,
// scene loading, registered scenes and assets, and the small API the Player and the tests drive it with.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
  public static class Host
  {
    /// <summary>Real time of one frame.</summary>
    public const float FrameStep = 0.02f;

    static readonly List<GameObject> s_objects = new List<GameObject>();
    static readonly List<ScriptableObject> s_scriptables = new List<ScriptableObject>();
    static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
    static readonly List<Object> s_destroyQueue = new List<Object>();
    static readonly List<KeyValuePair<Object, float>> s_timedDestroy = new List<KeyValuePair<Object, float>>();
    static readonly Dictionary<string, System.Action> s_scenes = new Dictionary<string, System.Action>();
    static readonly List<string> s_sceneOrder = new List<string>();
    static readonly Dictionary<string, Object> s_assets = new Dictionary<string, Object>();
    static readonly List<MonoBehaviour> s_pendingAwake = new List<MonoBehaviour>();
    static readonly Dictionary<string, MethodInfo> s_methodCache = new Dictionary<string, MethodInfo>();
    static int s_deferDepth;
    static bool s_quitRequested;
    static string s_assetsPath;

    /// <summary>Every line logged through Debug, as "[Log] text", "[Warning] text", "[Error] text", "[Exception] text".</summary>
    public static readonly List<string> Log = new List<string>();
    /// <summary>Exceptions thrown by the game's messages and coroutines (Unity logs them and goes on).</summary>
    public static readonly List<Exception> Exceptions = new List<Exception>();
    /// <summary>URLs given to Application.OpenURL.</summary>
    public static readonly List<string> OpenedUrls = new List<string>();
    /// <summary>Print the log to the console.</summary>
    public static bool Echo = true;

    /// <summary>What Application.internetReachability answers (a device with or without a connection); NotReachable after Reset.</summary>
    public static NetworkReachability InternetReachability
    {
      get { return Application.s_internetReachability; }
      set { Application.s_internetReachability = value; }
    }

    public static string PendingLevel { get; private set; }
    public static bool HasQuit { get; private set; }

    /// <summary>The project's Assets folder (the first Assets folder above the program, or UNITY_ASSETS_PATH).</summary>
    public static string AssetsPath
    {
      get
      {
        if (s_assetsPath == null)
        {
          s_assetsPath = Environment.GetEnvironmentVariable("UNITY_ASSETS_PATH");
          for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); s_assetsPath == null && d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "Assets")) && File.Exists(Path.Combine(d.FullName, "Assembly-CSharp.csproj")))
              s_assetsPath = Path.Combine(d.FullName, "Assets");
          if (s_assetsPath == null) s_assetsPath = Path.Combine(Directory.GetCurrentDirectory(), "Assets");
        }
        return s_assetsPath;
      }
    }

    // Setup ------------------------------------------------------------------------

    /// <summary>Forgets every object, registration, input and time; persistent data goes to the given folder.</summary>
    public static void Reset(string persistentDataPath = null)
    {
      foreach (GameObject go in s_objects.ToArray()) MarkDestroyed(go);
      s_objects.Clear();
      s_scriptables.Clear();
      s_coroutines.Clear();
      s_destroyQueue.Clear();
      s_timedDestroy.Clear();
      s_scenes.Clear();
      s_sceneOrder.Clear();
      s_assets.Clear();
      s_pendingAwake.Clear();
      s_deferDepth = 0;
      s_quitRequested = false;
      HasQuit = false;
      PendingLevel = null;
      Log.Clear();
      Exceptions.Clear();
      OpenedUrls.Clear();
      Time.Reset();
      HostInput.Reset();
      HostGui.Reset();
      Application.s_loadedLevelName = string.Empty;
      Application.s_loadedLevel = 0;
      Application.s_logCallback = null;
      Application.s_persistentDataPath = persistentDataPath;
      Application.s_internetReachability = NetworkReachability.NotReachable;
      PlayerPrefs.Reset();
      AudioListener.ResetStatics();
    }

    /// <summary>Runs the action as a scene load does: objects made inside wake (Awake, OnEnable) only when it returns.</summary>
    public static void Build(System.Action build)
    {
      BeginDeferredAwake();
      try { build(); }
      finally { EndDeferredAwake(); }
    }

    public static void RegisterScene(string name, System.Action build)
    {
      if (!s_scenes.ContainsKey(name)) s_sceneOrder.Add(name);
      s_scenes[name] = build;
    }

    /// <summary>An asset (ScriptableObject, clip, texture, prefab ...) that Resources.Load gives under this path.</summary>
    public static void RegisterAsset(string path, Object asset) { s_assets[path] = asset; }

    /// <summary>Builds a prefab hierarchy that stays an asset: not in the scene, not woken, only instantiated.</summary>
    public static GameObject MakePrefab(Func<GameObject> build)
    {
      GameObject root = null;
      BeginDeferredAwake();
      try
      {
        root = build();
        List<GameObject> all = new List<GameObject>();
        root.CollectHierarchy(all);
        foreach (GameObject g in all) { g.m_isAsset = true; s_objects.Remove(g); }
      }
      finally { EndDeferredAwake(); }
      return root;
    }

    /// <summary>Sets a field or property by name (any access level), as a scene load sets serialized fields.</summary>
    public static void SetField(object target, string field, object value)
    {
      MemberInfo m = FindMember(target.GetType(), field, true);
      if (m is FieldInfo f) f.SetValue(target, value);
      else ((PropertyInfo)m).SetValue(target, value);
    }

    /// <summary>Reads a field or property by name (any access level).</summary>
    public static object GetField(object target, string field)
    {
      MemberInfo m = FindMember(target.GetType(), field, false);
      return m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target);
    }

    /// <summary>The field, or the writable (readable) property, of that name on the type or its nearest base.</summary>
    static MemberInfo FindMember(Type type, string name, bool write)
    {
      const BindingFlags any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
      for (Type t = type; t != null; t = t.BaseType)
      {
        FieldInfo f = t.GetField(name, any);
        if (f != null) return f;
        PropertyInfo p = t.GetProperty(name, any);
        if (p != null && (write ? p.CanWrite : p.CanRead)) return p;
      }
      throw new MissingFieldException(type.Name, name);
    }

    /// <summary>Loads a registered scene now, as the first scene of the player.</summary>
    public static void LoadFirstScene(string name)
    {
      RequestLevel(name);
      ProcessLevelLoad();
    }

    // Frame loop -------------------------------------------------------------------

    public static void RunFrames(int count)
    {
      for (int i = 0; i < count && !HasQuit; i++) Frame();
    }

    public static void RunSeconds(float seconds)
    {
      RunFrames(Mathf.CeilToInt(seconds / FrameStep - 0.001f));
    }

    public static void Frame()
    {
      if (HasQuit) return;
      Time.Advance(FrameStep);
      HostInput.BeginFrame();

      for (int i = s_timedDestroy.Count - 1; i >= 0; i--)
        if (s_timedDestroy[i].Value <= Time.time + 0.0001f)
        {
          QueueDestroy(s_timedDestroy[i].Key);
          s_timedDestroy.RemoveAt(i);
        }

      // Frame never calls FixedUpdate and has no physics step, while Unity runs FixedUpdate at its
      // fixed timestep alongside the frames.
      List<MonoBehaviour> running = RunningBehaviours();
      foreach (MonoBehaviour mb in running)
        if (!mb.m_started && mb.IsRunning)
        {
          mb.m_started = true;
          Invoke(mb, "Start");
        }
      foreach (MonoBehaviour mb in RunningBehaviours())
        if (mb.m_started && mb.IsRunning) Invoke(mb, "Update");

      foreach (Coroutine c in s_coroutines.ToArray())
        if (!c.m_done && c.m_waitingOn == null && Ready(c)) Step(c);

      foreach (GameObject go in s_objects.ToArray())
        foreach (Component c in go.m_components.ToArray())
          if (!(c is MonoBehaviour) && c.IsRunning) Call(c, "EngineUpdate", () => c.EngineUpdate());

      foreach (MonoBehaviour mb in RunningBehaviours())
        if (mb.m_started && mb.IsRunning) Invoke(mb, "LateUpdate");

      HostGui.BeginFrame();
      // OnGUI runs once per frame here, while Unity calls it several times a frame, once for each
      // GUI event such as layout, repaint and input.
      foreach (MonoBehaviour mb in RunningBehaviours())
        if (mb.m_started && mb.IsRunning && FindMethod(mb.GetType(), "OnGUI", false) != null)
        {
          HostGui.BeginOnGUI();
          Invoke(mb, "OnGUI");
        }
      HostGui.EndFrame();

      ProcessDestroyQueue();
      if (PendingLevel != null) ProcessLevelLoad();
      if (s_quitRequested && !HasQuit)
      {
        foreach (MonoBehaviour mb in RunningBehaviours()) Invoke(mb, "OnApplicationQuit");
        HasQuit = true;
      }
      s_coroutines.RemoveAll(c => c.m_done);
    }

    static bool Ready(Coroutine c)
    {
      if (c.m_resumeTime >= 0f) return Time.time + 0.0001f >= c.m_resumeTime;
      return Time.frameCount >= c.m_resumeFrame;
    }

    static List<MonoBehaviour> RunningBehaviours()
    {
      List<MonoBehaviour> list = new List<MonoBehaviour>();
      foreach (GameObject go in s_objects.ToArray())
        if (go.ActiveInHierarchy)
          foreach (Component c in go.m_components)
            if (c is MonoBehaviour mb && mb.m_awoken && mb.IsRunning) list.Add(mb);
      return list;
    }

    /// <summary>The application gains or loses focus (a phone app sent to the background pauses).</summary>
    public static void Focus(bool focused)
    {
      foreach (MonoBehaviour mb in RunningBehaviours())
      {
        InvokeWith(mb, "OnApplicationFocus", focused);
        InvokeWith(mb, "OnApplicationPause", !focused);
      }
    }

    // Objects ----------------------------------------------------------------------

    internal static IEnumerable<GameObject> LiveObjects() { return s_objects.ToArray(); }

    internal static IEnumerable<ScriptableObject> LiveScriptableObjects() { return s_scriptables.FindAll(s => s.IsAlive); }

    internal static void RegisterGameObject(GameObject go) { s_objects.Add(go); }

    internal static void RegisterScriptableObject(ScriptableObject so) { s_scriptables.Add(so); }

    internal static Object FindAsset(string path)
    {
      Object asset;
      return s_assets.TryGetValue(path, out asset) ? asset : null;
    }

    internal static IEnumerable<Object> FindAssets(string folder)
    {
      string prefix = folder.TrimEnd('/') + "/";
      List<Object> list = new List<Object>();
      foreach (KeyValuePair<string, Object> pair in s_assets)
        if (folder == "" || pair.Key.StartsWith(prefix) || pair.Key == folder) list.Add(pair.Value);
      return list;
    }

    // Awake and activation -----------------------------------------------------------

    internal static void BeginDeferredAwake() { s_deferDepth++; }

    internal static void EndDeferredAwake()
    {
      if (--s_deferDepth > 0) return;
      while (s_pendingAwake.Count > 0)
      {
        MonoBehaviour[] pending = s_pendingAwake.ToArray();
        s_pendingAwake.Clear();
        foreach (MonoBehaviour mb in pending)
          if (!mb.m_awoken && mb.IsAlive && mb.gameObject.ActiveInHierarchy) Wake(mb);
      }
    }

    internal static void ComponentAdded(Component c)
    {
      MonoBehaviour mb = c as MonoBehaviour;
      if (mb != null && c.gameObject.ActiveInHierarchy) WakeOrDefer(mb);
    }

    static void WakeOrDefer(MonoBehaviour mb)
    {
      if (s_deferDepth > 0) s_pendingAwake.Add(mb);
      else Wake(mb);
    }

    static void Wake(MonoBehaviour mb)
    {
      mb.m_awoken = true;
      Invoke(mb, "Awake");
      if (mb.IsAlive && mb.m_enabled && mb.gameObject.ActiveInHierarchy) Invoke(mb, "OnEnable");
    }

    internal static void ActiveChanged(GameObject go, bool wasActive)
    {
      bool now = go.ActiveInHierarchy;
      if (now == wasActive) return;
      foreach (Component c in go.m_components.ToArray())
      {
        MonoBehaviour mb = c as MonoBehaviour;
        if (mb == null || !mb.IsAlive) continue;
        if (now)
        {
          if (!mb.m_awoken) WakeOrDefer(mb);
          else if (mb.m_enabled) Invoke(mb, "OnEnable");
        }
        else
        {
          mb.StopAllCoroutines();
          if (mb.m_awoken && mb.m_enabled) Invoke(mb, "OnDisable");
        }
      }
    }

    // Destruction -------------------------------------------------------------------

    internal static void QueueDestroy(Object obj)
    {
      if (obj.m_destroyQueued) return;
      obj.m_destroyQueued = true;
      s_destroyQueue.Add(obj);
    }

    internal static void QueueDestroyAt(Object obj, float time)
    {
      s_timedDestroy.Add(new KeyValuePair<Object, float>(obj, time));
    }

    static void ProcessDestroyQueue()
    {
      while (s_destroyQueue.Count > 0)
      {
        Object[] queue = s_destroyQueue.ToArray();
        s_destroyQueue.Clear();
        foreach (Object obj in queue) DestroyNow(obj);
      }
    }

    internal static void DestroyNow(Object obj)
    {
      if (obj.m_destroyed) return;
      if (obj is GameObject go)
      {
        List<GameObject> all = new List<GameObject>();
        go.CollectHierarchy(all);
        bool active = go.ActiveInHierarchy;
        foreach (GameObject g in all)
          foreach (Component c in g.m_components.ToArray())
            if (c is MonoBehaviour mb && mb.m_awoken && mb.IsAlive) Teardown(mb, active && g.ActiveInHierarchy && mb.m_enabled);
        go.transform.SetParentInternal(null);
        foreach (GameObject g in all) MarkDestroyed(g);
      }
      else if (obj is Component comp)
      {
        if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
        if (comp is MonoBehaviour mb && mb.m_awoken) Teardown(mb, mb.IsRunning);
        comp.m_destroyed = true;
        if (comp.gameObject != null) comp.gameObject.m_components.Remove(comp);
      }
      else
      {
        // A destroyed ScriptableObject gets only OnDestroy here, while Unity calls its OnDisable
        // first.
        if (obj is ScriptableObject so) { Invoke(so, "OnDestroy"); s_scriptables.Remove(so); }
        obj.m_destroyed = true;
      }
    }

    /// <summary>A woken behaviour being destroyed: its coroutines stop, then OnDisable (if it was running) and OnDestroy.</summary>
    static void Teardown(MonoBehaviour mb, bool disable)
    {
      mb.StopAllCoroutines();
      if (disable) Invoke(mb, "OnDisable");
      Invoke(mb, "OnDestroy");
    }

    static void MarkDestroyed(GameObject g)
    {
      foreach (Component c in g.m_components)
      {
        c.m_destroyed = true;
        if (c is MonoBehaviour mb) mb.m_coroutines.ForEach(co => co.m_done = true);
      }
      g.m_destroyed = true;
      s_objects.Remove(g);
    }

    // Levels and quitting -------------------------------------------------------------

    internal static void RequestLevel(string name) { PendingLevel = name; }

    static void ProcessLevelLoad()
    {
      string name = PendingLevel;
      PendingLevel = null;
      foreach (GameObject go in s_objects.ToArray())
        if (go.IsAlive && go.transform.parent == null && !go.m_dontDestroyOnLoad) DestroyNow(go);
      Application.s_loadedLevelName = name;
      Application.s_loadedLevel = Math.Max(0, s_sceneOrder.IndexOf(name));
      System.Action build;
      if (s_scenes.TryGetValue(name, out build)) Build(build);
      else Debug.Log("Level '" + name + "' is an empty scene in the stand-in (none registered under that name).");
      foreach (MonoBehaviour mb in RunningBehaviours())
        InvokeWith(mb, "OnLevelWasLoaded", Application.s_loadedLevel);
    }

    internal static void RequestQuit() { s_quitRequested = true; }

    internal static void OpenURL(string url)
    {
      // The URL is only recorded and printed, unlike Unity, which hands it to the system to open.
      OpenedUrls.Add(url);
      Console.WriteLine("[OpenURL] " + url);
    }

    // Log ---------------------------------------------------------------------------

    internal static void Write(LogType type, object message)
    {
      string text = message == null ? "Null" : message.ToString();
      string line = "[" + type + "] " + text;
      Log.Add(line);
      if (Echo) Console.WriteLine(line);
      Application.LogCallback callback = Application.s_logCallback;
      // The callback always gets an empty stack trace, where Unity passes the stack trace of
      // errors and exceptions.
      if (callback != null) callback(text, string.Empty, type);
    }

    // Messages ----------------------------------------------------------------------

    internal static MethodInfo FindMethod(Type type, string name, bool oneParameter)
    {
      string key = type.FullName + ":" + name + ":" + oneParameter;
      MethodInfo found;
      if (s_methodCache.TryGetValue(key, out found)) return found;
      for (Type t = type; t != null && found == null && t != typeof(MonoBehaviour); t = t.BaseType)
        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (m.Name == name && m.GetParameters().Length == (oneParameter ? 1 : 0)) { found = m; break; }
      s_methodCache[key] = found;
      return found;
    }

    /// <summary>The receiver of a message: the form with the parameter when it fits, else the one without.</summary>
    internal static MethodInfo FindMessage(Type type, string name, object value)
    {
      MethodInfo one = FindMethod(type, name, true);
      if (one != null)
      {
        Type p = one.GetParameters()[0].ParameterType;
        if (value == null ? !p.IsValueType : p.IsInstanceOfType(value)) return one;
      }
      return FindMethod(type, name, false) ?? one;
    }

    internal static void Invoke(Object target, string name)
    {
      MethodInfo m = FindMethod(target.GetType(), name, false);
      if (m != null) Call(target, m, null);
    }

    static void InvokeWith(Object target, string name, object value)
    {
      MethodInfo m = FindMessage(target.GetType(), name, value);
      if (m != null) Call(target, m, m.GetParameters().Length == 1 ? new object[] { value } : null);
    }

    internal static void Call(Object target, MethodInfo m, object[] args)
    {
      object result = null;
      Call(target, m.Name, () => result = m.Invoke(target, args));
      // Any message that returns an IEnumerator is started as a coroutine here, Update included,
      // while Unity reports an error for Update written as a coroutine.
      if (result is IEnumerator routine && target is MonoBehaviour mb && mb.IsAlive) StartCoroutine(mb, routine, null);
    }

    static void Call(Object target, string what, System.Action action)
    {
      try { action(); }
      catch (TargetInvocationException e) { Report(e.InnerException ?? e, target, what); }
      catch (Exception e) { Report(e, target, what); }
    }

    static void Report(Exception e, Object target, string what)
    {
      Exceptions.Add(e);
      Write(LogType.Exception, e.GetType().Name + " in " + target.GetType().Name + "." + what + ": " + e.Message + "\n" + e.StackTrace);
    }

    // Coroutines ----------------------------------------------------------------------

    internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
    {
      if (routine == null) return null;
      if (!owner.IsAlive || !owner.gameObject.ActiveInHierarchy)
      {
        Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
        return null;
      }
      Coroutine c = new Coroutine { m_owner = owner, m_routine = routine, m_methodName = methodName };
      owner.m_coroutines.Add(c);
      s_coroutines.Add(c);
      Step(c);
      return c;
    }

    static void Step(Coroutine c)
    {
      c.m_waitingOn = null;
      c.m_resumeTime = -1f;
      bool more = false;
      Call(c.m_owner, c.m_methodName ?? "coroutine", () => more = c.m_routine.MoveNext());
      if (c.m_done) return;
      if (!more)
      {
        Finish(c);
        return;
      }
      object y = c.m_routine.Current;
      if (y is WaitForSeconds w) c.m_resumeTime = Time.time + w.m_seconds;
      else if (y is Coroutine other && !other.m_done && other != c)
      {
        c.m_waitingOn = other;
        other.m_waiters.Add(c);
      }
      else c.m_resumeFrame = Time.frameCount + 1;
    }

    static void Finish(Coroutine c)
    {
      c.Stop();
      foreach (Coroutine waiter in c.m_waiters.ToArray())
        if (!waiter.m_done && waiter.m_waitingOn == c) Step(waiter);
      c.m_waiters.Clear();
    }
  }
}
