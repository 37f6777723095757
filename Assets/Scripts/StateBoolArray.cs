/*
 * Stores a bool array as a state variable. Each value is serialized with bool.ToString and
 * separated by spaces, such as "True False True"; an empty array serializes to the empty string.
 */
using UnityEngine;
using System.Text;

public class StateBoolArray : StateVariable
{
	protected bool[] m_value = new bool[0];
	
	public bool[] Value
	{
		get {
			// Returns the stored array itself, so element edits made through it skip subscriber
			// notification.
			return m_value;
		}
		set {
			m_value = value;
			
			// Deserialize and Reset also go through this setter, so they notify subscribers too.
			StateManager.NotifySubscribers(this);
		}
	}
	
	public override string Serialize()
	{
		StringBuilder sb = new StringBuilder ();
		for (int i = 0; i < m_value.Length - 1; ++i)
		{
			sb.Append (m_value[i]);
			sb.Append (' ');
		}
		
		if (m_value.Length > 0)
		{
			sb.Append (m_value[m_value.Length - 1]);
		}
		
		return sb.ToString ();
	}
	
	public override void Deserialize(string s)
	{
		if (s == string.Empty)
		{
			Value = new bool[0];
		}
		else
		{
			string[] split = s.Split (' ');
			
			bool[] value = new bool[split.Length];
			for (int i = 0; i < split.Length; ++i)
			{
				// bool.Parse accepts True or False in any letter case and throws a FormatException
				// for anything else.
				value [i] = bool.Parse (split[i]);
			}
			
			Value = value;
		}
	}
	
	public override void Reset()
	{
		Value = new bool[0];
	}
}
