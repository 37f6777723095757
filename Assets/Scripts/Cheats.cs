/*
 * Debug cheat panel driven from Update and OnGUI. Update watches for an unlock, either the typed
 * word C-H-E-A-T or a three-finger swipe, and once cheats are on it handles hotkeys and toggles
 * the panel. OnGUI draws the panel from the static m_showCheatPanel flag, and m_guiState picks one
 * sub-panel: a state-variable editor, a loader for .dmp state dumps, a scene teleporter or a
 * challenge-graph browser. The editor, loader and graph browser draw from cached lists
 * (m_stateVarList, m_stateDumps, m_dagList), which their Refresh methods rebuild when a panel
 * opens or a filter changes.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("")]
public class Cheats : MonoBehaviour
{
	private const string enabler = "gogiic.inc";
	
	protected enum CheatGUIState
	{
		NONE, 
		STATE_EDITOR, 
		STATE_LOADER, 
		TELEPORTER, 
		DAGMASTER
	}
	
	/// <summary>
	/// Groups set in the inspector; each becomes a button in the narrow left column that sets all
	/// of its bools to true.
	/// </summary>
	[SerializeField] protected StateVarCheat[] m_customCheats;

	public static bool m_cheatsEnabled;
	protected Vector2 m_cheatListScrollPos;
	protected Vector2 m_veltaliaCheatListScrollPos;
	protected Vector2 m_stateViewerScrollPos;
	protected Vector2 m_stateLoaderScrollPos;
	protected Vector2 m_dagMasterScrollPos;
	
	/// <summary>
	/// Filtered, name-sorted subset of StateManager.AllVars(); null until the State Editor first
	/// refreshes it.
	/// </summary>
	protected List<StateVariable> m_stateVarList;
	/// <summary>
	/// Full paths of the .dmp files found by RefreshStateLoader.
	/// </summary>
	protected string[] m_stateDumps;
	
	/// <summary>
	/// Progress through the unlock: 0 to 4 for the typed word, 0 to 2 for the touch gesture.
	/// </summary>
	protected int m_cheatCodeState = 0;
	[SerializeField] protected float m_fastForwardRate = 2.5f;
	protected bool m_alwaysFullHints = false;
	/// <summary>
	/// Challenges that pass the DAGMaster filters, in breadth-first order; null until first built.
	/// </summary>
	protected List<ChallengeNode> m_dagList = null;
	
	protected string m_varFilter = string.Empty;
	protected string m_dumpName = string.Empty;
	protected bool m_autoTeleport = true;
	protected string m_nodeName = string.Empty;
	protected string m_dagName = string.Empty;
	protected string m_dagLoc = string.Empty;
	protected string m_dagVar = string.Empty;
	
	/// <summary>
	/// Start of the touch gesture: A is the midpoint of the first two fingers and B is the third
	/// finger.
	/// </summary>
	protected Vector2 m_cheatPointA;
	protected Vector2 m_cheatPointB;
	
	protected CheatGUIState m_guiState;
	
	/// <summary>
	/// Filled with two GUI roots on the first Toggle GUI click and reused after that.
	/// </summary>
	private List<GameObject> m_guiElements = new List<GameObject>();
	
	protected void Awake()
	{
		gameObject.active = m_cheatsEnabled = true;
		gameObject.active = m_cheatsEnabled = false;
	}
	
	/// <summary>
	/// Static, so every instance's Show, Hide and OnGUI share one panel state.
	/// </summary>
	public static bool m_showCheatPanel = false;

	protected void Update()
	{
		// m_cheatCodeState serves both the keyboard sequence and the touch gesture. Any touch
		// count other than zero or three resets it to 0, so keyboard progress is wiped while
		// one, two, or four or more fingers are held down.
		if(!m_cheatsEnabled)
		{
			// Each letter advances only from the exact previous state. A wrong key, including a
			// repeated C, drops back to 0 without counting as a new C. Typing C C H E A T fails
			// because the second C resets the state and the H then finds state 0.
			if(Input.GetKeyDown(KeyCode.C) && m_cheatCodeState == 0)
			{
				m_cheatCodeState = 1;
			}
			else if(Input.GetKeyDown(KeyCode.H) && m_cheatCodeState == 1)
			{
				m_cheatCodeState = 2;
			}
			else if(Input.GetKeyDown(KeyCode.E) && m_cheatCodeState == 2)
			{
				m_cheatCodeState = 3;
			}
			else if(Input.GetKeyDown(KeyCode.A) && m_cheatCodeState == 3)
			{
				m_cheatCodeState = 4;
			}
			else if(Input.GetKeyDown(KeyCode.T) && m_cheatCodeState == 4)
			{
				// The state stays at 4; from now on m_cheatsEnabled sends Update past this block.
				Debug.Log("Cheats Enabled. Your score will not be saved.");
				m_cheatsEnabled = true;
			}
			else if(Input.anyKeyDown && m_cheatCodeState > 0)
			{
				m_cheatCodeState = 0;
			}

			Touch[] touches = Input.touches;
			if(touches.Length != 3)
			{
				if(touches.Length > 0)
				{
					m_cheatCodeState = 0;
				}
			}
			else if(m_cheatCodeState == 0)
			{
				// The gesture starts once the third finger is at least 100 pixels from the
				// midpoint of the other two.
				m_cheatPointA = (touches[0].position + touches[1].position) / 2f;
				m_cheatPointB = touches[2].position;
				
				if(Vector2.Distance(m_cheatPointA, m_cheatPointB) >= 100f)
				{
					m_cheatCodeState = 1;
				}
			}
			else if(m_cheatCodeState == 1)
			{
				Vector2 touchPointA = (touches[0].position + touches[1].position) / 2f;
				Vector2 touchPointB = touches[2].position;

				Vector2 vectorAB = m_cheatPointB - m_cheatPointA;
				Vector2 vectorCD = touchPointB - touchPointA;
				
				// The gesture is accepted when the third finger has swung to roughly the opposite
				// side. Its offset must keep at least 85% of the starting length and turn at least
				// 160 degrees. A starting offset of (150,0) and a current offset of (-140,0) give
				// 140 ≥ 127.5 and 180 degrees, so the panel opens.
				if(vectorCD.magnitude >= vectorAB.magnitude * 0.85f && Vector2.Angle(vectorAB, vectorCD) >= 160f)
				{
					// This path opens the panel without setting m_cheatsEnabled, so the hotkeys
					// stay off. State 2 matches no touch branch, so the gesture does not repeat
					// while the fingers stay down.
					ShowCheatPanel();
					
					m_cheatCodeState = 2;
				}
			}
		}
		else if(!m_showCheatPanel && Input.touches.Length == 4)
		{
			ShowCheatPanel();
		}
		
		if(m_cheatsEnabled)
		{
			if(Input.GetKeyDown(KeyCode.Alpha1))
			{
				GetAllHiddenObjects();
				PlaceAllDetails();
			}
			
			if(Input.GetKeyDown(KeyCode.Alpha2))
			{
				RefillHint();
			}
			
			// Collects glint targets from every active, non-navigation hint outside the Zoomups
			// hierarchy and makes them all glint at once. Only the positions of each hint's first
			// step are used.
			if(Input.GetKeyDown(KeyCode.G))
			{
				List<Transform> glintPositions = new List<Transform>();
				
				Hintable[] allHintables = FindObjectsOfType(typeof(Hintable)) as Hintable[];
				foreach(Hintable hintable in allHintables)
				{
					if(hintable.m_hintType == HintType.Navigation)
					{
						continue;
					}
					
					if(GameObjectUtils.FindTransformRoot(hintable.transform, "Zoomups") == "Zoomups")
					{
						continue;
					}
					
					if(!hintable.CurrentStateInfo().m_hintActive)
					{
						continue;
					}
					
					if(hintable.CurrentStateInfo().m_hintSteps[0].m_hintPositions.Length == 0)
					{
						continue;
					}
					
					foreach(Transform glintPosition in hintable.CurrentStateInfo().m_hintSteps[0].m_hintPositions)
					{
						glintPositions.Add(glintPosition);
					}
				}
				
				HintDisplay.ForceGlints(glintPositions.ToArray());
			}
			
			if(Input.GetKeyDown(KeyCode.BackQuote))
			{
				if(m_showCheatPanel)
				{
					HideCheatPanel();
				}
				else
				{
					ShowCheatPanel();
				}
			}
		}
		
		// Reapplied every frame, so the meter stays full while the toggle is on.
		if(m_alwaysFullHints)
		{
			HintController.ChargeProgress = 1.0f;
		}
	}
	
	/// <summary>
	/// Pairs with HideCheatPanel: this one adds to SkippableLockout and the other subtracts.
	/// </summary>
	protected void ShowCheatPanel()
	{
		m_showCheatPanel = true;
		
		SkippableLockout.Add();
	}
	
	protected void HideCheatPanel()
	{
		m_showCheatPanel = false;

		SkippableLockout.Subtract();
	}
	
	protected void OnGUI()
	{
		if(m_showCheatPanel)
		{
			// On large screens, or when no sub-panel is open, the full menu shows as two
			// right-hand columns. Otherwise it collapses to a 32-pixel strip, leaving room for the
			// sub-panel drawn at the top left.
			if(DisplayMetrics.LargeScreen || m_guiState == CheatGUIState.NONE)
			{
				GUILayout.BeginArea(new Rect(Screen.width - 390, 0, 150, Screen.height));
				{
					m_veltaliaCheatListScrollPos = GUILayout.BeginScrollView(m_veltaliaCheatListScrollPos);
					{
						if(GUILayout.Button("Toggle GUI", GUILayout.Height(30)))
						{
							// The lookup runs only once; later clicks flip the cached objects.
							if(m_guiElements.Count == 0)
							{
								m_guiElements.Add(GameObject.Find("/_ItemTabManager(Clone)"));
								m_guiElements.Add(GameObject.Find("/_GameGUI(Clone)"));
							}
							
							foreach(GameObject guiElement in m_guiElements)
							{
								guiElement.SetActiveRecursively(!guiElement.active);
							}
						}
						
						foreach(StateVarCheat cheat in m_customCheats)
						{
							StateBoolCheatButton(cheat.m_name, cheat.m_variables);
						}
					}
					GUILayout.EndScrollView();
				}
				GUILayout.EndArea();
				
				GUILayout.BeginArea(new Rect(Screen.width - 240, 0, 240, Screen.height));
				{
					m_cheatListScrollPos = GUILayout.BeginScrollView(m_cheatListScrollPos);
					{
						if(GUILayout.Button("Get all hidden objects", GUILayout.Height(30)))
						{
							GetAllHiddenObjects();
							PlaceAllDetails();
						}
						
						if(GUILayout.Button("Refill hint meter", GUILayout.Height(30)))
						{
							RefillHint();
						}
						
						m_alwaysFullHints = GUILayout.Toggle(m_alwaysFullHints, "Keep hint meter full", GUILayout.Height(30));
						
						// Each sub-panel button toggles, so clicking the one already open returns
						// to NONE. The editor and the loader reload their data when opened.
						if(GUILayout.Button("State Editor", GUILayout.Height(30)))
						{
							if(m_guiState == CheatGUIState.STATE_EDITOR)
							{
								m_guiState = CheatGUIState.NONE;
							}
							else
							{
								m_guiState = CheatGUIState.STATE_EDITOR;
								
								RefreshStateVarList();
							}
						}
						
						if(GUILayout.Button("State Loader", GUILayout.Height(30)))
						{
							if(m_guiState == CheatGUIState.STATE_LOADER)
							{
								m_guiState = CheatGUIState.NONE;
							}
							else
							{
								m_guiState = CheatGUIState.STATE_LOADER;
								
								RefreshStateLoader();
							}
						}
						
						if(GUILayout.Button("Teleporter", GUILayout.Height(30)))
						{
							if(m_guiState == CheatGUIState.TELEPORTER)
							{
								m_guiState = CheatGUIState.NONE;
							}
							else
							{
								m_guiState = CheatGUIState.TELEPORTER;
							}
						}
						
						if(GUILayout.Button("DAGMaster", GUILayout.Height(30)))
						{
							if(m_guiState == CheatGUIState.DAGMASTER)
							{
								m_guiState = CheatGUIState.NONE;
							}
							else
							{
								m_guiState = CheatGUIState.DAGMASTER;
							}
						}
						
						if(GUILayout.Button("Reload Translations"))
						{
							LocalText.LoadText();
						}
						
						// An exact match with the configured rate sets the label and colour. Any
						// other time scale counts as normal speed, and a click then switches to
						// the fast rate.
						bool isFast = Time.timeScale == m_fastForwardRate;
						Color defaultColor = GUI.color;
						GUI.color = (isFast) ? Color.yellow : defaultColor;
						if(GUILayout.Button((isFast) ? "Return to Normal Speed" : "Fast Forward", GUILayout.Height(30)))
						{
							Debug.Log("SET TIME SCALE");
							Time.timeScale = (isFast) ? 1f : m_fastForwardRate;
						}
						// Restores the colour so that later buttons are not tinted.
						GUI.color = defaultColor;
						
						if(GUILayout.Button("Rating Opportunity", GUILayout.Height(30)))
						{
							LORVOZALib.RatingOpportunity();
						}
						
						if(GUILayout.Button("Close Panel", GUILayout.Height(30)))
						{
							HybridInput.DiscardNextInputUp = true;
							
							HideCheatPanel();
						}
					}
					GUILayout.EndScrollView();
				}
				GUILayout.EndArea();
			}
			else
			{
				GUILayout.BeginArea(new Rect(Screen.width - 32, 0, 32, Screen.height));
				{
					if(GUILayout.Button("<\n<\n<", GUILayout.Width(32), GUILayout.Height(Screen.height - 32)))
					{
						m_guiState = CheatGUIState.NONE;
					}
					
					
					if(GUILayout.Button("X", GUILayout.Width(32), GUILayout.Height(32)))
					{
						HybridInput.DiscardNextInputUp = true;
						
						HideCheatPanel();
					}
				}
				GUILayout.EndArea();
			}
		}
		
		if(m_showCheatPanel)
		{
			if(m_guiState == CheatGUIState.STATE_EDITOR)
			{
				// Builds the list on demand if nothing has filled it yet.
				if(m_stateVarList == null)
				{
					RefreshStateVarList();
				}
				
				GUILayout.BeginArea(new Rect(0, 0, 400, 600));
				{
					GUILayout.BeginVertical(GUI.skin.box);
					{
						m_stateViewerScrollPos = GUILayout.BeginScrollView(m_stateViewerScrollPos);
						{
							GUILayout.BeginHorizontal();
							{
								GUILayout.Label("Find:");

								string beforeFind = m_varFilter;
								m_varFilter = GUILayout.TextField(m_varFilter, GUILayout.MinWidth(200));
								// The list is rebuilt only when the filter text actually changed
								// during this pass.
								if(beforeFind != m_varFilter)
								{
									RefreshStateVarList();
								}
								
								GUILayout.FlexibleSpace();
							}
							GUILayout.EndHorizontal();
							
							// Draws at most 100 rows; the label below counts the rest.
							for(int i = 0; i < m_stateVarList.Count && i < 100; i++)
							{
								StateVariable stateVar = m_stateVarList[i];
								
								GUILayout.BeginHorizontal();
								{
									GUILayout.Label(stateVar.name);
									GUILayout.FlexibleSpace();
									
									System.Type t = stateVar.GetType();
									// Only exact type matches get an editor; any other variable
									// type shows just its label.
									if(t == typeof(StateBool))
									{
										StateBool var = (StateBool)stateVar;
										bool currValue = var.Value;
										bool newValue = GUILayout.Toggle(currValue, string.Empty);
										if(newValue != currValue)
										{
											var.Value = newValue;
										}
									}
									else if(t == typeof(StateInt))
									{
										StateInt var = (StateInt)stateVar;
										int currValue = var.Value;
										string newString = GUILayout.TextField(currValue.ToString(), GUILayout.MinWidth(100));
										int newValue = currValue;
										
										// The field is rebuilt from the stored value on every
										// pass, so text that fails to parse is dropped. Typing
										// 12a, or clearing the field, leaves 12 in place.
										if(int.TryParse(newString, out newValue) && newValue != currValue)
										{
											var.Value = newValue;
										}
									}
									else if(t == typeof(StateString))
									{
										StateString var = (StateString)stateVar;
										string currValue = var.Value;
										string newValue = GUILayout.TextField(currValue, GUILayout.MinWidth(100));
										if(currValue != newValue)
										{
											var.Value = newValue;
										}
									}
								}
								GUILayout.EndHorizontal();
							}
							
							if(m_stateVarList.Count > 100)
							{
								GUILayout.Label("... and " + (m_stateVarList.Count - 100) + " more results");
							}
						}
						GUILayout.EndScrollView();
					}
					GUILayout.EndVertical();
				}
				GUILayout.EndArea();
			}
			else if(m_guiState == CheatGUIState.STATE_LOADER)
			{
				GUILayout.BeginArea(new Rect(0, 0, 400, 300));
				{
					GUILayout.BeginVertical(GUI.skin.box);
					{
						m_stateLoaderScrollPos = GUILayout.BeginScrollView(m_stateLoaderScrollPos);
						{
							// The loop keeps iterating the array it started with. A deletion below
							// replaces m_stateDumps, and the removed file leaves the list on the
							// next GUI pass.
							foreach(string dump in m_stateDumps)
							{
								GUILayout.BeginHorizontal();

								FileInfo fileInfo = new FileInfo(dump);
								
								if(GUILayout.Button(fileInfo.Name))
								{
									StateManager.LoadStateArray(File.ReadAllLines(dump));
									Debug.Log("Loaded State Array: " + fileInfo.Name);
									
									// Moves to the location recorded in the state that was just
									// loaded.
									if(m_autoTeleport)
									{
										Node.LoadNode(StateManager.CurrentLocationVar().Value);
									}
								}
								
								if(GUILayout.Button("Del", GUILayout.Width(36)))
								{
									Debug.Log("Deleting State Array: " + fileInfo.Name);
									
									File.Delete(dump);
									
									RefreshStateLoader();
								}
								
								GUILayout.EndHorizontal();
							}
						}
						GUILayout.EndScrollView();

						GUILayout.BeginHorizontal();
						{
							m_dumpName = GUILayout.TextField(m_dumpName);
							if(GUILayout.Button("Save"))
							{
								try
								{
									// On success the name field shows SAVED and the list reloads.
									// Any exception puts FAILED in the field instead.
									File.WriteAllLines(Paths.GameAppDataPath + m_dumpName + ".dmp", StateManager.GetStateArray());
									
									m_dumpName = "SAVED";
									
									RefreshStateLoader();
								}
								catch
								{
									m_dumpName = "FAILED";
								}
							}
						}
						GUILayout.EndHorizontal();
						
						m_autoTeleport = GUILayout.Toggle(m_autoTeleport, "Auto-Teleport on Load");
					}
					GUILayout.EndVertical();
				}
				GUILayout.EndArea();
			}
			else if(m_guiState == CheatGUIState.TELEPORTER)
			{
				GUILayout.BeginArea(new Rect(0, 0, 300, 100));
				{
					GUILayout.BeginVertical(GUI.skin.box);
					{
						m_nodeName = GUILayout.TextField(m_nodeName);
						
						if(GUILayout.Button("Load Node"))
						{
							SceneLoader.LoadSceneThroughBlack(m_nodeName);
						}
					}
					GUILayout.EndVertical();
				}
				GUILayout.EndArea();
			}
			else if(m_guiState == CheatGUIState.DAGMASTER)
			{
				if(m_dagList == null)
				{
					RefreshDag();
				}
				
				GUILayout.BeginArea(new Rect(0, 0, 400, 600));
				{
					GUILayout.BeginVertical(GUI.skin.box);
					{
						GUILayout.BeginHorizontal();
						{
							GUILayout.Label("Name Filter");
							m_dagName = GUILayout.TextField(m_dagName);
						}
						GUILayout.EndHorizontal();
						
						GUILayout.BeginHorizontal();
						{
							GUILayout.Label("Variable Filter");
							m_dagVar = GUILayout.TextField(m_dagVar);
						}
						GUILayout.EndHorizontal();
						
						GUILayout.BeginHorizontal();
						{
							GUILayout.Label("Location Filter");
							m_dagLoc = GUILayout.TextField(m_dagLoc);
							
							if(GUILayout.Button("HERE"))
							{
								// Fills the location filter with the current scene name.
								m_dagLoc = Application.loadedLevelName;
							}
							
							// Rebuilds the list when a control changed during this GUI pass.
							if(GUI.changed)
							{
								RefreshDag();
							}
						}
						GUILayout.EndHorizontal();
						
						m_dagMasterScrollPos = GUILayout.BeginScrollView(m_dagMasterScrollPos);
						{
							foreach(ChallengeNode challenge in m_dagList)
							{
								// Complete nodes show green and nodes whose prerequisites are done
								// show yellow. The rest use the default colour, which is reset
								// after each button.
								if(challenge.Complete)
								{
									GUI.color = Color.green;
								}
								else if(challenge.PrerequisitesComplete())
								{
									GUI.color = new Color(1f, 1f, 0f);
								}
								
								// The button is evaluated before the Complete check, so every row
								// is laid out on each pass. A click on a ready node
								// force-completes it. Otherwise the click force-completes only its
								// direct prerequisites, not theirs. Each change is wrapped in
								// StartBatching and EndBatching.
								if(GUILayout.Button(challenge.Name) && !challenge.Complete)
								{
									if(challenge.PrerequisitesComplete())
									{
										StateManager.StartBatching();
										challenge.ForceComplete();
										StateManager.EndBatching();
									}
									else
									{
										StateManager.StartBatching();
										foreach(ChallengeNode prereq in challenge.Prerequisites)
										{
											prereq.ForceComplete();
										}
										StateManager.EndBatching();
									}
								}
								
								GUI.color = Color.white;
							}
						}
						GUILayout.EndScrollView();
					}
					GUILayout.EndVertical();
				}
				GUILayout.EndArea();
			}
		}
	}
	
	protected void RefreshStateVarList()
	{
		// Every space-separated token must appear in the name, ignoring case. The filter "door
		// open" keeps Door_Opened but not Door_Closed. An empty filter yields no tokens, and
		// TrueForAll on an empty array returns true, so every variable is kept.
		string[] tokens = m_varFilter.Split(new[]{' '}, StringSplitOptions.RemoveEmptyEntries);
		
		m_stateVarList = new List<StateVariable>();
		foreach(StateVariable stateVar in StateManager.AllVars())
		{
			if(Array.TrueForAll<string>(tokens, delegate(string token) { return stateVar.name.ToLower().Contains(token.ToLower()); }))
			{
				m_stateVarList.Add(stateVar);
			}
		}
		
		m_stateVarList.Sort(delegate(StateVariable x, StateVariable y) { return x.name.CompareTo(y.name); });
	}

    protected void RefreshStateLoader()
	{
		// Searches only the top level of the app data folder and returns full paths.
		m_stateDumps = Directory.GetFiles(Paths.GameAppDataPath, "*.dmp");
	}

	protected void RefreshDag()
	{
		// Breadth-first walk from ChallengeGraph.Root. The visited list makes a node reached
		// through several parents appear only once.
		List<ChallengeNode> queue = new List<ChallengeNode>();
		List<ChallengeNode> visited = new List<ChallengeNode>();
		m_dagList = new List<ChallengeNode>();
		
		queue.Add(ChallengeGraph.Root);
		while(queue.Count > 0)
		{
			ChallengeNode curr = queue[0];
			queue.RemoveAt(0);
			
			if(visited.Contains(curr))
			{
				continue;
			}
			
			visited.Add(curr);
			queue.AddRange(curr.Children);
			
			// The filters run in order, and the first failure rejects the node. An empty name or
			// variable filter matches everything. A node with no location is rejected only when
			// the location filter is longer than one character. With "a" typed, such a node still
			// passes, while nodes that have a location must contain "a".
			bool failFilter = false;
			if(!curr.Name.ToLower().Contains(m_dagName.ToLower()))
			{
				failFilter = true;
			}
			else if(curr.Location == null && m_dagLoc.Length > 1)
			{
				failFilter = true;
			}
			else if(curr.Location != null && !curr.Location.ToLower().Contains(m_dagLoc.ToLower()))
			{
				failFilter = true;
			}
			else if(m_dagVar.Length > 0 && !curr.Vars.Exists(delegate(string s) { return s.ToLower().Contains(m_dagVar.ToLower()); }))
			{
				failFilter = true;
			}
			
			if(!failFilter)
			{
				m_dagList.Add(curr);
			}
		}
	}
	
	protected void GetAllHiddenObjects()
	{
		Debug.Log("Cheated: Getting all hidden objects");

		// Outside a hidden-object scene, only the log line runs.
		if(HiddenObjectScene.InHiddenObjectScene())
		{
			HiddenObjectScene.GetAllObjects();
		}
	}
	
	protected void PlaceAllDetails()
	{
		Debug.Log("Cheated: Placing all details");
		
		// Outside a detail-placement scene, only the log line runs.
		if(DetailPlacementScene.InDetailPlacementScene)
		{
			DetailPlacementScene.PlaceAllDetails();
		}
	}
	
	protected void RefillHint()
	{
		Debug.Log("Cheated: Refilling Hint Meter");

		HintController.ChargeProgress = 1.0f;
	}
	
	protected void StateBoolCheatButton(string label, StateBool[] bools)
	{
		// Disable the button when there are no state variables.
		if(bools.Length <= 0)
		{
			GUI.enabled = false;	
		}
		
		if(GUILayout.Button(label, GUILayout.Height(30)))
		{
			EnableStateBools(bools);
		}
		
		// Forced back to true rather than restored, so the controls that follow are always drawn
		// enabled.
		GUI.enabled = true;
	}
	
	protected void EnableStateBools(StateBool[] bools)
	{
		// Only sets values to true; nothing here clears them.
		foreach(StateBool b in bools)
		{
			b.Value = true;
		}
	}
}
