/*
 * String state variable that starts empty and notifies StateManager only when the string value
 * changes. It saves its raw text.
 */
using UnityEngine;

public class StateString : StateVariable {
	protected string m_value = string.Empty;
	
	public string Value {
		get {
			return m_value;
		}
		set {
			string oldValue = m_value;
			m_value = value;
			if (oldValue != value) {
				StateManager.NotifySubscribers(this);
			}
		}
	}
	
	public override string Serialize() {
		return m_value;
	}
	
	public override void Deserialize(string s) {
		Value = s;
	}
	
	public override void Reset() {
		Value = string.Empty;
	}
}
