/*
 * Serializable label plus the bools that a cheat-panel button sets to true.
 */
using System;

[Serializable]
public class StateVarCheat
{
	public string m_name;
	public StateBool[] m_variables;
}
