/*
 * Integer state variable that notifies StateManager only when its value changes. It saves as
 * decimal text, and int.Parse throws on non-numeric saved text.
 */
using UnityEngine;

public class StateInt : StateVariable {
	protected int m_value;
	
	public int Value {
		get {
			return m_value;
		}
		set {
			int oldValue = m_value;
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
		Value = int.Parse(s);
	}
	
	public override void Reset() {
		Value = 0;
	}
}
