/*
 * Marks a scene as a game location. LoadNode records the requested name and the current time
 * scale, then loads the scene, pausing time unless the loading screen takes over. Awake runs
 * one-time initialization guarded by static flags, which spawns prefab sets from Resources and
 * sets up the profile, and then saves the location and profile. Start sets up music, GUI
 * visibility, the first responder's prompt and a visited flag. OnDestroy restores the time scale
 * that LoadNode saved and cancels this node's audio.
 */
using UnityEngine;

/// <summary>
/// Node is a MonoBehaviour that should be attached to any scene
/// visited in the course of the game. It sets off a few other important
/// things if present, notably sound and control systems.
/// </summary>
[AddComponentMenu("Node/Node")]
public class Node : MonoBehaviour
{
  public const int kNodeBGMPriority = 10;
  public const int kNodeAmbientPriority = 10;

  // The prefabs in these path must consist of Transforms only,
  // not GameObjects, because they need to be spawned as root.
  private const string kEngineTitleInitPrefabPath = "EngineTitleInitPrefabs";
  private const string kTitleInitPrefabPath = "TitleInitPrefabs";
  private const string kPlatformTitleInitPrefabPath = "PlatformTitleInitPrefabs";
  private const string kGameInitPrefabPath = "GameInitPrefabs";

  public AudioClip m_BGM;
  public AudioClip m_ambient;

  public bool m_titleInitOnly;

  public PromptableLauncher m_firstResponder;

  public Collider m_backHotspot;

  public StateBool m_dontSaveLocationIfTrue;

  public bool m_sceneHasGUI = true;
  public bool m_saveOnArrival = true;

  /// <summary>
  /// These static flags survive scene loads, so each initialization pass runs once per application
  /// run.
  /// </summary>
  private static bool s_titleInitDone;
  private static bool s_gameInitDone;
  private static Node s_currentNode;

  /// <summary>
  /// Also used as NodeName when the loaded level name comes back empty.
  /// </summary>
  private static string s_nextNodeName = string.Empty;
  /// <summary>
  /// Static, so the value saved by LoadNode is restored by the next Node to be destroyed, normally
  /// the outgoing scene's.
  /// </summary>
  private static float? m_oldTimeScale = null;

  public static Node CurrentNode
  {
    get { return s_currentNode; }
  }

  public static string NextNodeName
  {
    get { return s_nextNodeName; }
  }

  public static void LoadNode(string nodeName)
  {
    if (!GALDEVEXLoadingScreen.IsEnabled())
    {
      s_nextNodeName = nodeName;
      m_oldTimeScale = Time.timeScale;

      // Time stays frozen from the request until the outgoing Node's OnDestroy restores the saved
      // scale; the loading-screen branch does not freeze it.
      Time.timeScale = 0.0f;
      Application.LoadLevel(nodeName);
    }
    else
    {
      s_nextNodeName = nodeName;
      m_oldTimeScale = Time.timeScale;

      GALDEVEXLoadingScreen.LoadLevel(nodeName);
    }
  }

  public string NodeName { get; protected set; }

  public Collider BackHotspot
  {
    get { return m_backHotspot; }
  }

  private void Awake()
  {
    // Initialization runs first, so the profile has been loaded, or the test profile chosen,
    // before the location is saved below.
    InitializeSceneIfNecessary();
    s_currentNode = this;
    NodeName = Application.loadedLevelName;

    if (NodeName == string.Empty)
    {
      NodeName = s_nextNodeName;
    }

    if (m_saveOnArrival)
    {
      // These scenes are never recorded as the current location, although the profile is still
      // saved below.
      if (NodeName != "credits" && NodeName != "SurveyEnd" && NodeName != GALDEVEXPaywall.SceneName && NodeName != "RateGame" && NodeName != "LoadingScreen")
      {
        // A missing flag, or one that is false, allows saving.
        if (m_dontSaveLocationIfTrue == null || m_dontSaveLocationIfTrue.Value == false)
        {
          StateManager.CurrentLocationVar().Value = NodeName;
          Debug.Log("::::::::: SAVED " + NodeName);
        }
        else
        {
          Debug.Log("::::::::: NOPE " + NodeName);
        }
      }

      // The profile is saved even when the location was not updated.
      if (ProfileManager.CurrentProfile != null)
      {
        ProfileManager.CurrentProfile.Save();
        Debug.Log("Saved at location " + NodeName + ".");
      }
    }
  }

  private void InitializeSceneIfNecessary()
  {
    if (!s_titleInitDone)
    {
      // The on-screen log handler is installed only in debug builds outside the editor.
      if (Debug.isDebugBuild && !Application.isEditor)
      {
        Application.RegisterLogCallback(ErrorDisplay.LogHandler);
        Debug.Log("Log Handler Installed");
      }

      AddAllToScene(kEngineTitleInitPrefabPath);
      AddAllToScene(kPlatformTitleInitPrefabPath);
      AddAllToScene(kTitleInitPrefabPath);

      s_titleInitDone = true;

      // When the first Node to run is a game scene rather than a title-only one, the test profile
      // is used.
      if (!m_titleInitOnly)
      {
        Debug.Log("Jumped into game level, using testing profile.");
        ProfileManager.UseTestProfile();
      }
    }

    // Title-only nodes skip this step, so game initialization waits for the first game scene.
    if (!s_gameInitDone && !m_titleInitOnly)
    {
      AddAllToScene(kGameInitPrefabPath);
      ProfileManager.CurrentProfile.Load();
      s_gameInitDone = true;
    }
  }

  private void AddAllToScene(string resourcesPath)
  {
    // Only Transform assets are loaded, matching the note on the prefab paths above.
    Object[] objects = Resources.LoadAll(resourcesPath, typeof(Transform));

    for (int index = 0; index < objects.Length; ++index)
    {
      Object.Instantiate(objects[index]);
    }
  }

  private void Start()
  {
    if (m_BGM != null)
    {
      AudioManager.PlayBGM(m_BGM, kNodeBGMPriority);
    }

    if (m_ambient != null)
    {
      AudioManager.PlayAmb(m_ambient, kNodeAmbientPriority);
    }

    if (m_sceneHasGUI)
    {
      GameGUIManager.Visible = true;
      GameGUIManager.Interactive = true;
    }
    else
    {
      GameGUIManager.Visible = false;
      GameGUIManager.Interactive = false;
    }

    if (m_firstResponder != null)
    {
      // The prompt happens only when the first responder has a ready action queue.
      ActionQueue queue = m_firstResponder.ReadyActionQueue;

      if (queue != null)
      {
        m_firstResponder.Prompt();
      }
    }

    // For a node named kitchen this looks up "visited kitchen" and sets it if it exists as a
    // StateBool.
    StateBool visited = StateManager.FindVariable("visited " + NodeName) as StateBool;

    if (visited != null)
    {
      visited.Value = true;
    }
  }

  private void OnDestroy()
  {
    // The time scale is restored only while playing.
    if (Application.isPlaying)
    {
      if (m_oldTimeScale != null)
      {
        Time.timeScale = m_oldTimeScale.Value;
      }
    }

    if (m_BGM != null)
    {
      AudioManager.CancelBGM(m_BGM);
    }

    if (m_ambient != null)
    {
      AudioManager.CancelAmb(m_ambient);
    }
  }
}
