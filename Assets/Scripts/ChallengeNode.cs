/*
 * Represents one challenge that tracks its own completion by listening to state variables, and
 * that links to its prerequisites and children in both directions. AddCompleter stores a check and
 * subscribes the node through StateManager. On each notification, OnStateChange recomputes
 * Complete as the AND of all checks. GetForwardsChallenge walks children from completed nodes, and
 * GetBackwardsChallenge walks prerequisites from locked nodes, each looking for the next playable
 * node.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChallengeNode : IStateListener {

	List<StateVariableChecker> m_checks;
	List<ChallengeNode> m_prerequisites;
	List<ChallengeNode> m_children;
	
	public ChallengeNode(string name) {
		Name = name;
		m_checks = new List<StateVariableChecker>();
		m_prerequisites = new List<ChallengeNode>();
		m_children = new List<ChallengeNode>();
	}
	
	public string Name { get; private set; }
	
	public string Location { get; set; }
	
	public string ObjectName { get; set; }
	
	public string Hint { 
		get {
			return LocalText.Get(Stringx.InterpretEscapeStrings(HintKey));
		}
	}
	
	public string HintKey { protected get; set; }

	public string Task { 
		get {
			if (TaskKey != null) {
				return LocalText.Get(Stringx.InterpretEscapeStrings(TaskKey));
			} else {
				return string.Empty;
			}
		}
	}
	
	public string TaskKey { protected get; set; }
	
	/// <summary>
	/// Starts false and changes only in OnStateChange, so it reflects the variables only after a
	/// notification has arrived.
	/// </summary>
	public bool Complete { get; private set; }
	
	public List<ChallengeNode> Prerequisites {
		get {
			return m_prerequisites;
		}
	}
	
	public List<ChallengeNode> Children {
		get {
			return m_children;
		}
	}
	
	public List<string> Vars {
		get {
			List<string> retval = new List<string>();
			
			foreach (StateVariableChecker check in m_checks) {
				retval.Add(check.Relevant().name);
			}
			
			return retval;
		}
	}
	
	public void AddPrerequisite(ChallengeNode n) {
		// Records the link on both nodes so that forward and backward traversals can use it.
		n.m_children.Add(this);
		m_prerequisites.Add(n);
	}
	
	public void AddCompleter(StateBool sb) {
		m_checks.Add(new StateVariableChecker(sb));
		StateManager.Subscribe(sb, this);
	}
	
	public void AddCompleter(StateInt si, int meetOrExceed) {
		m_checks.Add(new StateVariableChecker(si, meetOrExceed));
		StateManager.Subscribe(si, this);
	}
	
	public bool PrerequisitesComplete() {
		// True when no prerequisite is incomplete, and so always true for a node with no
		// prerequisites.
		bool retval = !m_prerequisites.Exists(delegate(ChallengeNode n){
			return !n.Complete;
		});
		return retval;
	}
	
	public void OnStateChange() {
		bool complete = true;
		// Stops at the first failing check; with no checks, complete stays true.
		foreach (StateVariableChecker svar in m_checks) {
			if (!svar.Check()) {
				complete = false;
				break;
			}
		}
		if (complete != Complete) {
			Complete = complete;
		}
	}
	
	/// <summary>
	/// Returns this node if it is incomplete and unlocked, and null if it is incomplete but locked.
	/// A complete node returns the first non-null result from its children in the order they were
	/// linked. A child shared by several parents can be visited more than once.
	/// </summary>
	public ChallengeNode GetForwardsChallenge() {
		if (!Complete) {
			if (PrerequisitesComplete()) {
				return this;
			}
		} else {
			foreach (ChallengeNode node in m_children) {
				ChallengeNode crumb = node.GetForwardsChallenge();
				if (crumb != null) {
					return crumb;
				}
			}
		}
			
		return null;
	}
	
	/// <summary>
	/// From an incomplete, locked node, searches prerequisites depth-first for the nearest one that
	/// is playable; a complete node returns null.
	/// </summary>
	public ChallengeNode GetBackwardsChallenge() {
		if (!Complete) {
			if (PrerequisitesComplete()) {
				return this;
			} else {
				foreach (ChallengeNode node in m_prerequisites) {
					ChallengeNode crumb = node.GetBackwardsChallenge();
					if (crumb != null) {
						return crumb;
					}
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Completes prerequisites first, then drives each variable to a passing value, with an int set
	/// to exactly its threshold. Complete itself flips through the notifications those setters
	/// raise.
	/// </summary>
	public void ForceComplete() {
		if (!Complete) {
			foreach (ChallengeNode node in Prerequisites) {
				node.ForceComplete();
			}
			foreach (StateVariableChecker svar in m_checks) {
				if (svar.m_bool != null) {
					svar.m_bool.Value = true;
				}
				if (svar.m_int != null) {
					svar.m_int.Value = svar.m_meetOrExceed;
				}
			}
		}
	}
}
