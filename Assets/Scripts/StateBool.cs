/*
 * Boolean state variable that notifies StateManager only when its value changes. bool.ToString
 * writes "True" or "False", and bool.Parse reads them back.
 */
using UnityEngine;

public class StateBool : StateVariable {
	protected bool m_value;
	
	public bool Value {
		get {
			return m_value;
		}
		set {
			bool oldValue = m_value;
			m_value = value;
			if (oldValue != value) {
				StateManager.NotifySubscribers(this);
			}
		}
	}

	public override string Serialize() {
		return m_value.ToString();
	}
	
	public override void Deserialize(string s) {
		Value = bool.Parse(s);
	}
	
	public override void Reset() {
		// Goes through the setter, so resetting from true notifies listeners.
		Value = false;
	}
}
