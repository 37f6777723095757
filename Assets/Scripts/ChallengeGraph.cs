/*
 * Parses a tab-separated text asset into a static graph of challenge nodes, then answers queries
 * for the next challenge to attempt, either overall or at one location. Initialize clears every
 * static table and reads the asset line by line, and currentNode is the open begin/end block that
 * the per-node keys apply to. Prerequisites can only name nodes declared earlier in the file, so
 * the graph is built in file order, and the first node begun becomes the root. Completion is
 * tracked by the nodes through StateManager subscriptions, so StateManager's variable table must
 * exist before Initialize runs. Errors are logged with 1-based line numbers, and parsing carries
 * on past them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.IO;

public class ChallengeGraph {
	/// <summary>
	/// The first node begun in the file; forward searches start here and fail with a null reference
	/// if no "begin" line was read.
	/// </summary>
	static ChallengeNode m_rootNode;
	/// <summary>
	/// Maps a task alias (field 1 of a "task" line) to its text key (field 2); "t" lines resolve
	/// through it at parse time.
	/// </summary>
	static Dictionary<string,string> m_tasks;
	/// <summary>
	/// Assigned at each "begin", so a repeated name replaces the earlier entry; later "r" lines
	/// then link to the newer node.
	/// </summary>
	static Dictionary<string,ChallengeNode> m_nodesByName;
	/// <summary>
	/// Lists keep file order, which decides which node GetChallengeForLocation returns first.
	/// </summary>
	static Dictionary<string, List<ChallengeNode> > m_nodesByLocation;
	
	public static ChallengeNode Root {
		get {
			return m_rootNode;
		}
	}
	
	public static void Initialize(TextAsset dagText) {
		m_rootNode = null;
		m_nodesByName = new Dictionary<string,ChallengeNode>();
		m_nodesByLocation = new Dictionary<string, List<ChallengeNode>>();
		m_tasks = new Dictionary<string, string>();
		
		StringReader reader = new StringReader(dagText.text);
		
		ChallengeNode currentNode = null;
		
		// Zero-based count of every line read, including blank and comment lines; error messages
		// add 1.
		int arrayIndex = 0;
		while (reader.Peek() != -1) {
			string text = reader.ReadLine();
			string[] fields = text.Split('\t');
			if (fields.Length == 0) {
				// do nothing
			} else {
				StateBool completer;
				int meetOrExceed;
				StateInt intCompleter;
				string key = fields[0];
				switch (key) {
				// A "task" line must come before any "t" line that uses its alias, because "t"
				// looks the alias up immediately.
				case "task":
					if (fields.Length > 2) {
						if (!m_tasks.ContainsKey(fields[1])) {
							m_tasks[fields[1]] = fields[2];
						} else {
							MalformedFileError(text, arrayIndex, "Task already declared");
						}
					} else {
						NotEnoughFieldsError(arrayIndex);
					}
					break;
				case "begin":
					// A second "begin" before "end" is reported and ignored, and the open block
					// stays current.
					if (currentNode == null) {
						if (fields.Length > 1) {
							currentNode = new ChallengeNode(fields[1]);
							m_nodesByName[currentNode.Name] = currentNode;
							if (m_rootNode == null) {
								m_rootNode = currentNode;
							}
						} else {
							NotEnoughFieldsError(arrayIndex);
						}
					} else {
						MalformedFileError(fields[0], arrayIndex, "Previous block not ended");
					}
					break;
				case "end":
					if (currentNode != null) {
						// A node with no "l" line is still linked into the graph but is reachable
						// only through root traversal, never through location queries.
						if (currentNode.Location == null) {
							Debug.LogWarning("No location specified for challenge " + currentNode.Name);
						}
						currentNode = null;
					} else {
						MalformedFileError(fields[0], arrayIndex, "Block not yet begun");
					}
					break;
				case "r":
					if (currentNode != null) {
						if (fields.Length > 1) {
							// Forward references are rejected, so the prerequisite must already
							// have its own "begin" line above this one.
							if (m_nodesByName.ContainsKey(fields[1])) {
								currentNode.AddPrerequisite(m_nodesByName[fields[1]]);
							} else {
								MalformedFileError(text, arrayIndex, "That challenge node not yet declared");
							}
						} else {
							NotEnoughFieldsError(arrayIndex);
						}
					} else {
						MalformedFileError(fields[0], arrayIndex, "Not between 'begin' and 'end' tags");
					}
					break;
				case "c":
					if (currentNode != null) {
						// Two fields give a bool completer, and three give an int completer met
						// when the value reaches the third field; for example "c<TAB>keys<TAB>3"
						// completes once keys is 3 or more. The cast is direct, so a name bound to
						// a variable of the other type throws InvalidCastException.
						if (fields.Length == 2) {
							completer = (StateBool)StateManager.FindVariable(fields[1]);
							if (completer == null) {
								Debug.LogError("Could not fetch StateBool " + fields[1] + " for challenge " + currentNode.Name + " on line " + (arrayIndex+1));
							} else {
								currentNode.AddCompleter(completer);
							}
						} else if (fields.Length == 3) {
							if (!int.TryParse(fields[2], out meetOrExceed)) {
								MalformedFileError(text, arrayIndex, "Could not parse 3rd field as an integer value");
							} else {
								intCompleter = (StateInt)StateManager.FindVariable(fields[1]);
								if (intCompleter == null) {
									Debug.LogError("Could not fetch StateInt " + fields[1] + " for challenge " + currentNode.Name + " on line " + (arrayIndex+1));
								} else {
									currentNode.AddCompleter(intCompleter, meetOrExceed);
								}
							}
						} else {
							NotEnoughFieldsError(arrayIndex);
						}
					} else {
						MalformedFileError(fields[0], arrayIndex, "Not between 'begin' and 'end' tags");
					}
					break;
				case "h":
					if (currentNode != null) {
						if (fields.Length > 1) {
							currentNode.HintKey = fields[1];
						} else {
							NotEnoughFieldsError(arrayIndex);
						}
					} else {
						MalformedFileError(fields[0], arrayIndex, "Not between 'begin' and 'end' tags");
					}
					break;
				case "o":
					if (currentNode != null) {
						if (fields.Length > 1) {
							currentNode.ObjectName = fields[1];
						} else {
							NotEnoughFieldsError(arrayIndex);
						}
					} else {
						MalformedFileError(fields[0], arrayIndex, "Not between 'begin' and 'end' tags");
					}
					break;
				case "l":
					if (currentNode != null) {
						if (fields.Length > 1) {
							currentNode.Location = fields[1];
							// Each location gets its list the first time a node names it, and
							// nodes are appended in file order.
							if (!m_nodesByLocation.ContainsKey(fields[1])) {
								m_nodesByLocation[fields[1]] = new List<ChallengeNode>();
							}
							m_nodesByLocation[fields[1]].Add(currentNode);
						} else {
							NotEnoughFieldsError(arrayIndex);
						}
					} else {
						MalformedFileError(fields[0], arrayIndex, "Not between 'begin' and 'end' tags");
					}
					break;
				case "i":
					// "i" lines are accepted and ignored.
					break;
				case "t":
					if (currentNode != null) {
						if (fields.Length > 1) {
							// An undeclared alias is taken as the text key itself.
							if (m_tasks.ContainsKey(fields[1])) {
								currentNode.TaskKey = m_tasks[fields[1]];
							} else {
								currentNode.TaskKey = fields[1];
							}
						} else {
							NotEnoughFieldsError(arrayIndex);
						}
					} else {
						MalformedFileError(fields[0], arrayIndex, "Not between 'begin' and 'end' tags");
					}
					break;
				case "#":
					break;
				// A blank line splits into one empty field and lands here.
				case "":
					break;
				default:
					MalformedFileError(fields[0], arrayIndex, "Did not know how to handle symbol");
					break;
				}
			}
			arrayIndex++;
		}
	}
	
	/// <summary>
	/// Depth-first from the root; returns null when every reachable node is either complete with no
	/// available child or locked.
	/// </summary>
	public static ChallengeNode GetChallenge() {
		return m_rootNode.GetForwardsChallenge();
	}
	
	/// <summary>
	/// Tries the location first, then falls back to the global forward search from the root.
	/// </summary>
	public static ChallengeNode GetChallenge(string location) {
		ChallengeNode retval = GetChallengeForLocation(location);
		if (retval == null) {
			retval = m_rootNode.GetForwardsChallenge();
		}
		return retval;
	}
	
	public static ChallengeNode GetChallengeForLocation(string location) {
		return GetChallengeForLocation(location, true);
	}
	
	/// <summary>
	/// Returns the first incomplete node at the location in file order; with requireCompletable it
	/// also needs all prerequisites complete, and without it locked nodes are returned too. Returns
	/// null when nothing qualifies.
	/// </summary>
	public static ChallengeNode GetChallengeForLocation(string location, bool requireCompletable) {
		if (!m_nodesByLocation.ContainsKey(location)) {
			Debug.Log("No challenges exist at all for " + location);
			return null;
		} else {
			foreach (ChallengeNode node in m_nodesByLocation[location]) {
				if (!node.Complete) {
					if (!requireCompletable || node.PrerequisitesComplete()) {
						return node;
					}
				}
			}
			return null;		
		}
	}
	
	public static List<ChallengeNode> GetAllChallengesForLocation(string location) {
		if (!m_nodesByLocation.ContainsKey(location)) {
			return new List<ChallengeNode>();
		} else {
			// Returns a copy, so callers can change the list without touching the index.
			return new List<ChallengeNode>(m_nodesByLocation[location]);
		}
	}
	
	static void NotEnoughFieldsError(int arrayIndex) {
		Debug.LogError("Challenge Graph: Not enough fields on line " + (arrayIndex+1) + ". Remember: Tab separation required!");
	}
	
	static void MalformedFileError(string type, int arrayIndex, string explanation) {
		Debug.LogError("Challenge Graph: Cannot '" + type + "' on line " + (arrayIndex+1) + ": " + explanation);
	}
}
