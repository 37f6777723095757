/*
 * Registry and change-notification hub for every state variable, also saved and loaded as profile
 * data named "vars". Awake builds a lowercase name table and an empty listener table and registers
 * with UserProfile; FindVariable, Subscribe and NotifySubscribers need those tables. Variables
 * call NotifySubscribers when they change. Between StartBatching and EndBatching, listeners are
 * collected in a set and each is called once at the end, which keeps ResetState and LoadStateArray
 * from firing per variable. Loading replays saved "name<TAB>value" lines, and an empty save runs
 * OneTimeSetup.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("")]
public class StateManager : MonoBehaviour, IProfileData {
	/// <summary>
	/// Its order sets the order of the saved array.
	/// </summary>
	public StateVariable[] m_allVars;
	
	/// <summary>
	/// Keys are lowercased, so names differing only by case collide and the last one wins.
	/// </summary>
	static Dictionary<string, StateVariable> m_varsByName;
	static Dictionary<StateVariable, List<IStateListener>> m_listeners;
	
	/// <summary>
	/// Nesting is refused with an error, and the existing batch set is kept.
	/// </summary>
	static bool m_batchNotifications;
	static HashSet<IStateListener> m_batchedListeners;
	
	static StateManager m_instance;
	
	public static bool Loaded {
		get {
			return m_instance != null;
		}
	}
	
	public static bool Loading { get; private set; }
	
	public static StateVariable FindVariable(string name) {
		// Lookup is case-insensitive.
		if (m_varsByName.ContainsKey(name.ToLower())) {
			return m_varsByName[name.ToLower()];
		}
		return null;
	}
	
	public static void ResetState() {
		StartBatching();
		foreach(StateVariable svar in m_instance.m_allVars) {
			svar.Reset();
		}
		EndBatching();
	}
	
	public static void LoadStateArray(string[] stateStrings) {
		// Stays true while values are deserialized, so listeners can tell a load from play.
		Loading = true;
		StartBatching();
		
		HashSet<StateVariable> loadedVars = new HashSet<StateVariable>();
		
		try {
			// load all variables
			foreach (string stateString in stateStrings) {
				string[] fields = stateString.Split('\t');
				// Fields after the second are ignored.
				if (fields.Length < 2) {
					Debug.LogWarning(stateString + " lacks a value and could not be loaded.");
					continue;
				}
				StateVariable var = FindVariable(fields[0]);
				if (var != null) {
					var.Deserialize(fields[1]);
					loadedVars.Add(var);
				} else {
					Debug.LogWarning("The state variable " + fields[0] + " was not found");
				}
			}
		} finally {
			// Runs even if Deserialize throws, so batching ends and Loading is cleared; the
			// exception still propagates, which skips the warning pass.
			EndBatching();
			Loading = false;
		}
		
		// An empty array is treated as a fresh profile, so no warnings are logged and OneTimeSetup
		// runs.
		if (stateStrings.Length > 0) {
			// warn for missing vars
			foreach (StateVariable var in m_instance.m_allVars) {
				if (!loadedVars.Contains(var)) {
					Debug.LogWarning("The state variable " + var.name + " was not set on load");
				}
			}
		} else {
			// Runs after batching has ended, so its sets notify listeners immediately.
			OneTimeSetup();
		}

	}
	
	public static string[] GetStateArray() {
		string[] retval = new string[m_instance.m_allVars.Length];
		for (int i = 0; i < retval.Length; i++) {
			StateVariable var = m_instance.m_allVars[i];
			retval[i] = var.name + "\t" + var.Serialize();
		}
		return retval;
	}
	
	public static void OneTimeSetup() {
		// any variables onetimeset should be done here!
		
		// hydro seed
		m_instance.m_profileHOSeedVar.Value = Random.Range(0, 32000);
		
		// dummy
		m_instance.m_trueVar.Value = true;
	}
	
	public static void Subscribe(StateVariable variable, IStateListener subscriber) {
		if (variable == null) {
			Debug.LogError("Cannot subscribe to null variable, " + subscriber.ToString());
			return;
		}
		if (!m_listeners.ContainsKey(variable)) {
			m_listeners[variable] = new List<IStateListener>();
		}
		// A second subscription by the same listener is ignored.
		if (!m_listeners[variable].Contains(subscriber)) {
			m_listeners[variable].Add(subscriber);
		}
	}
	
	public static void Unsubscribe(StateVariable variable, IStateListener unsubscriber) {
		if (variable == null) {
			Debug.LogError("Cannot unsubscribe from null variable, " + unsubscriber.ToString());
			return;
		}
		if (m_listeners.ContainsKey(variable)) {
			m_listeners[variable].Remove(unsubscriber);
		}
	}
	
	public static void StartBatching() {
		if (m_batchNotifications) {
			Debug.LogError("Cannot nest batches");
		} else {
			m_batchNotifications = true;
			m_batchedListeners = new HashSet<IStateListener>();
		}
	}
	
	public static void EndBatching() {
		// The flag is cleared and the set is copied and emptied before the callbacks, so changes
		// made by listeners notify directly instead of joining this batch.
		m_batchNotifications = false;
		IStateListener[] listeners = new IStateListener[m_batchedListeners.Count];
		m_batchedListeners.CopyTo(listeners);
		m_batchedListeners.Clear();
		foreach (IStateListener s in listeners) {
			s.OnStateChange();
		}
	}
	
	public static void NotifySubscribers(StateVariable svar) {
		if (m_listeners.ContainsKey(svar)) {
			// Iterates a copy, so listeners may subscribe or unsubscribe during the callback.
			IStateListener[] listeners = new IStateListener[m_listeners[svar].Count];
			m_listeners[svar].CopyTo(listeners);
			foreach (IStateListener s in listeners) {
				if (m_batchNotifications) {
					m_batchedListeners.Add(s);
				} else {
					s.OnStateChange();
				}
			}
		}
	}
	
	public static int HOSeed() {
		return m_instance.m_profileHOSeedVar.Value;
	}
	
	public static StateString CurrentLocationVar() {
		return m_instance.m_profileLocationVar;
	}
	
	public static StateVariable[] AllVars() {
		return m_instance.m_allVars;
	}
	
	public void SetupStaticEditorReferences() {
		// Sets the instance only if none is set yet.
		if (!m_instance) {
			m_instance = this;
		}
	}
	
	public string FileName { get { return "vars"; } }
	public StateInt m_profileHOSeedVar;
	public StateBool m_trueVar;
	public StateString m_profileLocationVar;
	
	protected void Awake() {
		m_varsByName = new Dictionary<string, StateVariable>();
		
		foreach (StateVariable svar in m_allVars) {
			m_varsByName[svar.name.ToLower()] = svar;
		}
		
		m_listeners = new Dictionary<StateVariable, List<IStateListener>>();
		
		m_instance = this ;
		UserProfile.RegisterData(this);
	}
	
	public string[] SaveToStrings() {
		return GetStateArray();
	}
	
	public void LoadFromStrings(string[] strings) {
		// for the inline version, we ALWAYS reset the state
		ResetState();
		
		// then load the array, perhaps overwriting stuff
		LoadStateArray(strings);
	}
}
