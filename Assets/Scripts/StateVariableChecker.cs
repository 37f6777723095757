/*
 * Serializable test of one state variable, used as a challenge completer: a bool passes when it is
 * true, and an int passes when it is at least m_meetOrExceed. If both fields are set, the bool
 * wins in Check and Relevant. With neither set, Check is false and Relevant is null.
 */
using UnityEngine;

[System.Serializable]
public class StateVariableChecker {
	public StateBool m_bool;
	public StateInt m_int;
	public int m_meetOrExceed;
	
	public StateVariableChecker() {
	
	}
	
	public StateVariableChecker(StateBool stateBool) {
		m_bool = stateBool;
	}
	
	public StateVariableChecker(StateInt stateInt, int meetOrExceed) {
		m_int = stateInt;
		m_meetOrExceed = meetOrExceed;
	}
	
	public bool Check() {
		if (m_bool != null) {
			return m_bool.Value;
		}
		if (m_int != null) {
			return m_int.Value >= m_meetOrExceed;
		}
		return false;
	}
	
	public StateVariable Relevant() {
		if (m_bool != null) {
			return m_bool;
		}
		if (m_int != null) {
			return m_int;
		}
		
		return null;
	}
	
	/// <summary>
	/// Draws the variable name on one row, followed by " &gt;= " for int checks; retval is never
	/// changed, so the method returns false.
	/// </summary>
	public bool DrawInspector() {
		bool retval = false;
		GUILayout.BeginHorizontal();
		if (Relevant() == null) {
			GUILayout.Label("MISSING");
		} else {
			GUILayout.Label(Relevant().name);
			if (m_int != null) {
				GUILayout.Label(" >= ");
			}
		}
		GUILayout.EndHorizontal();
		return retval;
	}
}
