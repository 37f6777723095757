/*
 * Abstract ScriptableObject base for saved state: each subclass converts its value to and from a
 * string, and may override Reset, which does nothing here.
 */
using UnityEngine;

public abstract class StateVariable : ScriptableObject {
	public abstract string Serialize();
	public abstract void Deserialize(string s);

	public virtual void Reset() {
		

	}
}
