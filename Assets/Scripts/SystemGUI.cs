/*
 * Drives a stack-based menu system in which string modes are pushed, popped or replaced on a
 * Stack. Each change starts a coroutine that fades out, swaps the displayed mode, then fades back
 * in. Child SystemGUIModule components, gathered in Start, each declare the modes they handle;
 * OnGUI draws every module matching the displayed mode, and Update forwards Escape to them. Static
 * wrappers route calls to the single instance set in Awake. Each OnGUI pass first runs a profile
 * check that can replace the stack with the corrupted-profile, create-profile or profile-list
 * window.
 */
#region Using Statements
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
#endregion

[AddComponentMenu("")]
public class SystemGUI : MonoBehaviour
{
	public delegate void OnExitToTitleHandler();
	/// <summary>
	/// Raised by OnExitToTitle so subscribers can clean up on a return to the title.
	/// </summary>
	public static event OnExitToTitleHandler OnExitToTitleCleanup;

	[Localizable]
	public const string kNoPortraitModeKey = "Portrait mode resolutions are unsupported, please change to a landscape resolution to continue.";
	
	protected static SystemGUI s_instance;

	public GUISkin m_guiSkin;
	
	public float m_guiTransitionDuration;
	
	/// <summary>
	/// Activated on each OnGUI pass exactly while IsOpen is true.
	/// </summary>
	public Collider m_inputBlocker;
	
	public string m_titleSceneName;
	
	/// <summary>
	/// When LORVOZALib is enabled, TransitionTo shows ads for these modes and hides them for any
	/// other mode, including null.
	/// </summary>
	public string[] m_adModes;
	
	public static bool IsOpen
	{
		get {
			if (s_instance)
			{
				return s_instance._IsOpen;
			}
			else
			{
				return false;
			}
		}
	}
	
	/// <summary>
	/// Checked by ProfileErrorCheck. While true, it forces the corrupted-profile window until that
	/// window clears the flag.
	/// </summary>
	public static bool NotifyProfilesCorrupted { get; set; }
	
	/// <summary>
	/// While true, the GUI is disabled and tinted by GetGUIColour, and Update ignores Escape.
	/// </summary>
	public static bool LockGUI { get; set; }
	
	public static void StartMainMenu()
	{
		if (LORVOZALibSettings.EnableLORVOZALib)
		{
			LORVOZALib.LogMainMenuShown();
		}
		s_instance.PushMainMenu();
	}
	
	public static void StartExtrasMenu()
	{
		s_instance.PushExtrasMenu();
	}
	
	public static void StartInGameMenu()
	{
		if (s_instance)
		{
			s_instance.PushInGameMenu();
		}
	}
	
	public static void StartFlexibleCenteredBox(float width)
	{
		// The area spans the full normalized screen height at the given width, centred
		// horizontally. The flexible spaces here and in EndFlexibleCenteredBox centre the box
		// vertically, so each call must be paired with EndFlexibleCenteredBox.
		GUILayout.BeginArea(CenteredRectFromSize(new Vector2(width, Screenx.NormalScreen.height)));
		
		GUILayout.FlexibleSpace ();
		
		GUILayout.BeginVertical (s_instance.m_guiSkin.box);
	}
	
	public static void EndFlexibleCenteredBox()
	{
	    GUILayout.EndVertical();
		
		GUILayout.FlexibleSpace ();

    	GUILayout.EndArea();
	}
	
    public static Rect CenteredRectFromSize(Vector2 size)
	{
		// For example, a 400 by 300 size on a 1024 by 768 normal screen gives a rect at (312,
		// 234).
		return new Rect((Screenx.NormalScreen.width - size.x) / 2.0f, (Screenx.NormalScreen.height - size.y) / 2.0f, size.x, size.y);
	}

	public static void PushState(string state)
	{
		if (s_instance)
		{
			s_instance._PushState (state);
		}
	}
	
	public static void PopState()
	{
		if (s_instance)
		{
			s_instance._PopState ();
		}
	}
	
	/// <summary>
	/// Elements are pushed in array order, so the last one ends up on top. Calling it with no
	/// arguments empties the stack.
	/// </summary>
	public static void SetStateStack(params string[] newStack)
	{
		if (s_instance)
		{
			s_instance._SetStateStack (newStack);
		}
	}

	public static void OnExitToTitle()
	{
		// Does nothing when no cleanup handlers are subscribed.
		if (OnExitToTitleCleanup != null)
		{
			OnExitToTitleCleanup.Invoke();
		}
	}
	
	public static string GetCurrentMode()
	{
		if (s_instance)
		{
			return s_instance.CurrentMode;
		}
		else
		{
			Debug.LogError ("No instance of SystemGUI");
			return null;
		}
	}
		
	public static string GetTitleSceneName()
	{
		if (s_instance)
		{
			return s_instance.m_titleSceneName;
		}
		else
		{
			Debug.LogError ("No instance of SystemGUI");
			return null;
		}
	}
	
	public static GUISkin GetGUISkin()
	{
		if (s_instance)
		{
			return s_instance.m_guiSkin;
		}
		else
		{
			Debug.LogError ("No instance of SystemGUI");
			return null;
		}
	}
	
	
	public static bool IsTransitioning
	{
		get {
			return s_instance.m_guiTransitioning;
		}
	}
	
	protected string CurrentMode
	{
		get {
			if (m_stateStack.Count > 0)
			{
				// The top of the stack is the requested mode; it can differ from
				// m_currentModeDisplayed during a fade.
				return m_stateStack.Peek ();
			}
			else
			{
				return null;
			}
		}
	}
	
	public static Stack<string> ReturnStateStack()
	{
		// Returns the live stack, so changes made through it do not start a transition.
		return s_instance.m_stateStack;
	}
	
	protected virtual void TransitionTo(string newMode)
	{
		// A new coroutine starts on every call. Ad visibility follows the target mode immediately,
		// not after the fade.
		StartCoroutine (TransitionToCoroutine (newMode));
		
		if (LORVOZALibSettings.EnableLORVOZALib)
		{
			if (System.Array.Exists(m_adModes, x => x == newMode))
			{
				LORVOZALib.ShowAds ();
			}
			else
			{
				LORVOZALib.HideAds ();
			}
		}
	}
	
	protected virtual bool _IsOpen
	{
		get {
			// Stays true through a transition to null, until the fade-in half of the coroutine
			// ends.
			return m_currentModeDisplayed != null || m_guiTransitioning;
		}
	}
	
	protected virtual void PushMainMenu()
	{
		// log event
		if (LORVOZALibSettings.EnableLORVOZALib)
		{
			LORVOZALib.FlurryEvent("Opened Main Menu");
		}
		
		if (Book.Open)
		{
			Book.Open = false;
		}
		
		if (Map.Open)
		{
			Map.Open = false;
		}

		// Reloads profiles and selects the last one before ProfileErrorCheck, which may then
		// replace the stack with a profile window.
		ProfileManager.RefreshProfiles ();
		
		ProfileManager.CurrentProfile = ProfileManager.GetLastProfile ();
		
		ProfileErrorCheck ();
		
		// From pause, main is slipped beneath pause so that popping pause reveals the main menu.
		// In any other non-empty mode nothing is pushed.
		if (CurrentMode == null || CurrentMode == "pause")
		{
			bool wasPaused = false;
			
			if (CurrentMode == "pause")
			{
				PopState ();
				
				wasPaused = true;
			}
			
			PushState ("main");
			
			if (wasPaused)
			{
				PushState ("pause");
			}
		}
	}
	
	protected virtual void PushExtrasMenu()
	{
		if (Book.Open)
		{
			Book.Open = false;
		}
		
		if (Map.Open)
		{
			Map.Open = false;
		}

		// Same pause handling as PushMainMenu, with extras placed beneath pause.
		if (CurrentMode == null || CurrentMode == "pause")
		{
			bool wasPaused = false;
			
			if (CurrentMode == "pause")
			{
				PopState ();
				
				wasPaused = true;
			}
			
			PushState ("extras");
			
			if (wasPaused)
			{
				PushState ("pause");
			}
		}
	}
	
	protected virtual void PushInGameMenu()
	{
		// Does nothing if any mode is already on the stack.
		if (CurrentMode == null)
		{
			if (Book.Open)
			{
				Book.Open = false;
			}
			
			if (Map.Open)
			{
				Map.Open = false;
			}

			PushState ("ingame");
		}
	}
	
	/// <summary>
	/// Fades m_guiFadeParam from 1 to 0 over m_guiTransitionDuration, switches the displayed mode
	/// at the midpoint, then fades back to 1. With a duration of 0 both loops are skipped and the
	/// switch is immediate; a 0.5 second duration takes about one second in total.
	/// </summary>
	protected virtual IEnumerator TransitionToCoroutine(string newMode)
	{
		m_guiTransitioning = true;
		
		//fade out
		for (float t = 0.0f; t < m_guiTransitionDuration; t += Time.deltaTime)
		{
			m_guiFadeParam = Mathf.Lerp (1.0f, 0.0f, t / m_guiTransitionDuration);
			
			yield return 1;
		}
		
		m_currentModeDisplayed = newMode;
		
		//fade in
		for (float t = 0.0f; t < m_guiTransitionDuration; t += Time.deltaTime)
		{
			m_guiFadeParam = Mathf.Lerp (0.0f, 1.0f, t / m_guiTransitionDuration);
			
			yield return 1;
		}
				
		m_guiFadeParam = 1.0f;
		
		m_guiTransitioning = false;
	}
	
	protected virtual Color GetGUIColour()
	{
		if (m_guiTransitioning || LockGUI)
		{
			// Alpha is twice the fade parameter, so it reaches 1 once the parameter reaches 0.5;
			// for example, 0.25 gives an alpha of 0.5.
			return new Color (1.0f, 1.0f, 1.0f, m_guiFadeParam * 2.0f);
		}
		
		return Color.white;
	}

	protected virtual void _PushState(string state)
	{
		m_stateStack.Push (state);
		
		TransitionTo (state);
	}
	
	protected virtual void _PopState ()
	{
		// Logs and returns on an empty stack instead of letting Stack.Pop throw.
		if (m_stateStack.Count == 0)
		{
			Debug.LogError ("Tried to pop empty UI stack");
			return;
		}
		
		m_stateStack.Pop ();
		
		// Transitions to the new top, or to null to close the GUI when the stack is now empty.
		if (m_stateStack.Count > 0)
		{
			TransitionTo (m_stateStack.Peek ());
		}
		else
		{
			TransitionTo (null);
		}
	}
	
	protected virtual void _SetStateStack(string[] newStack)
	{
		m_stateStack.Clear ();
		
		for (int i = 0; i < newStack.Length; ++i)
		{
			m_stateStack.Push (newStack[i]);
		}
		
		// No transition is started when the new top matches what is already displayed.
		if (m_currentModeDisplayed != CurrentMode)
		{
			TransitionTo (CurrentMode);
		}
	}

    protected virtual void Awake()
	{
		if (s_instance != null)
		{
			Debug.LogWarning ("Multiple instances of SystemGUI singleton");
		}
		else
		{
			s_instance = this;
			// Seeds the baseline that _WaitForResolutionChange compares against.
			s_instance.m_prevResolution = Screen.currentResolution;

		}
	}
	
	protected virtual void Start()
	{
		// Modules are gathered once, so children added later are never drawn or sent Escape.
		m_guiModules = GetComponentsInChildren <SystemGUIModule> ();

        if (ProfileManager.CurrentProfile == null)
        {
            ProfileManager.CurrentProfile = ProfileManager.GetLastProfile();
        }
	}
	
	protected virtual void Update()
	{
        if (!m_guiTransitioning && !LockGUI && Input.GetKeyDown (KeyCode.Escape))
        {
            // Escape opens the in-game menu only while the gameplay GUI is visible and interactive
            // and no lockout or popup is up. Otherwise it goes to every module that handles the
            // displayed mode.
            if (GameGUIManager.Visible && GameGUIManager.Interactive && !SkippableLockout.Active && !PopupMessageDisplay.IsOpen)
            {
				StartInGameMenu ();
			}
			else
			{
				foreach (var module in m_guiModules)
				{
					if (System.Array.Exists (module.ActiveModes, x => x == m_currentModeDisplayed))
					{
						module.HandleEscape ();
					}
				}
			}
		}
	}
	
	protected virtual void LateUpdate()
	{
	}

	protected virtual void OnGUI()
	{
		OnGUI_Predisplay ();
		
		if (m_currentModeDisplayed != null)
		{
			bool drew = false;
			
			foreach (var module in m_guiModules)
			{
				// Every matching module draws, so several modules can share one mode and draw in
				// array order.
				if (System.Array.Exists (module.ActiveModes, x => x == m_currentModeDisplayed))
				{
					module.DrawGUI ();
					drew = true;
				}
			}
			
			//this is for debug purposes
			//if we didn't draw anywhere, show an error message
			if (!drew)
			{
				SystemGUI.StartFlexibleCenteredBox (400.0f);

				GUILayout.Label ("Mode " + m_currentModeDisplayed + " has no GUI defined");

				SystemGUI.EndFlexibleCenteredBox ();
			}
		}
	
	}

	protected virtual void OnGUI_Predisplay()
	{
        //Empiricly determined that we need to check error at the start of an OnGUI cycle, not the end
        if (CurrentMode != null)
        {
            ProfileErrorCheck();
        }

        m_inputBlocker.gameObject.active = IsOpen;
		
		if (IsOpen)
		{
			GUI.skin = m_guiSkin;
			// Controls stay visible during a fade but cannot be clicked.
			GUI.enabled = !m_guiTransitioning && !LockGUI;
			GUI.color = GetGUIColour ();
        
			// The identity TRS leaves Screenx.AdjustedMatrix unchanged.
			GUI.matrix = Matrix4x4.TRS (Vector3.zero, Quaternion.identity, Vector3.one) * Screenx.AdjustedMatrix;
		}
    }

    protected virtual void ProfileErrorCheck()
	{
        // Nothing is forced while paused. The checks run in priority order: the corrupted-profile
        // notice, then no profiles at all, then no selected profile.
        if (GetCurrentMode() != "pause")
		{
			if (NotifyProfilesCorrupted)
			{
				// Each branch checks the current mode first, so a window already on top is not
				// rebuilt on every OnGUI pass.
				if (CurrentMode != "corruptedProfile")
				{
					SetStateStack (new string[] { "corruptedProfile" });
				}
			}
			else if (ProfileManager.Profiles.Length == 0)
			{
				if (ProfileSettings.AllowMultipleProfiles)
				{
					if (CurrentMode != "profiles/createNew")
					{
						SetStateStack (new string[] { "main", "profiles/createNew" });
					}
				}
				else
				{	
					// With multiple profiles disallowed, an unnamed profile is created silently
					// instead.
					ProfileManager.CurrentProfile = ProfileManager.CreateProfile(string.Empty);
				}
			}
			else if (ProfileManager.CurrentProfile == null)
			{
				if (CurrentMode != "profiles")
				{
					SetStateStack (new string[] { "main", "profiles" });
				}
			}
		}
    }
	
	protected virtual void StackTrace()
	{
		// Stack.ToArray lists the top first, so walking it backwards prints bottom to top, such as
		// " > main > profiles". The displayed mode goes on a second line, or "NULL".
		string[] states = m_stateStack.ToArray ();
		
		string stackString = string.Empty;

        for (int i = states.Length-1; i >= 0; --i)
        {
			stackString += " > " + states[i];
		}

        GUI.Label(new Rect(0.0f, 0.0f, Screen.width, 32.0f), stackString);
		GUI.Label (new Rect (0.0f, 32.0f, Screen.width, 32.0f), m_currentModeDisplayed ?? "NULL");
	}
	
	public static void CheckResolution()
	{
	}

	private bool m_checkingAltEnter;
 	
	protected bool checkingResolution = false;

	public IEnumerator _AltEnterCheck()
	{
		// A second Alt+Enter check started while one is running ends immediately.
		if (m_checkingAltEnter)
		{
			yield break;
		}
		
		m_checkingAltEnter = true;
		
        float st = Time.time;
        Debug.Log("Waiting for window check 1");
        yield return StartCoroutine(_WindowedCheck());
        Debug.Log("Done Waiting for window check 1 (" + (Time.time - st) + ")");

        // Keeps waiting for further resolution changes while either Alt key is held.
        while (Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt))
        {
            st = Time.time;
            Debug.Log("Waiting for window check 2");
            yield return StartCoroutine(_WindowedCheck());
            Debug.Log("Done Waiting for window check 2 (" + (Time.time - st) + ")");
        }
		
		m_checkingAltEnter = false;
	}
	
	public IEnumerator _WindowedCheck()
	{
		checkingResolution = true;
		// checkingResolution is true only while this wait runs.
		yield return StartCoroutine(_WaitForResolutionChange());
		checkingResolution = false;
	}
	
	/// <summary>
	/// The mode actually drawn; it lags CurrentMode until a transition reaches its midpoint.
	/// </summary>
	protected string m_currentModeDisplayed;
	
	protected bool m_guiTransitioning;
	/// <summary>
	/// Goes from 1 to 0 and back to 1 during each transition, ending at 1.
	/// </summary>
	protected float m_guiFadeParam;
	
	protected Stack<string> m_stateStack = new Stack<string> ();
	
	protected SystemGUIModule[] m_guiModules;

	// alt-enter event fix
	private Resolution m_prevResolution = new Resolution();
	
	private IEnumerator _WaitForResolutionChange()
	{
		float timeElapsed = 0.0f;
		// Polls once a frame until the width differs from the recorded one, giving up after 5
		// seconds. Either way, the current resolution becomes the new baseline.
		while (Screen.currentResolution.width == m_prevResolution.width)
		{
			if (timeElapsed > 5.0f)
			{
				m_prevResolution = Screen.currentResolution;
				yield break;
			}
			
			timeElapsed += Time.deltaTime;
			yield return null;
		}
		m_prevResolution = Screen.currentResolution;
	}
}
