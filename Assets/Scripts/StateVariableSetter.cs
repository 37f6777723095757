/*
 * Serializable action that changes one state variable when Go is called. A bool is set true or
 * false, an int is incremented or set to a stored value, and a string is set to stored text.
 * Relevant reports the first assigned field in the order bool, int, string.
 */
using System;
using UnityEngine;

[System.Serializable]
public class StateVariableSetter
{
    public StateVariableSetter(StateVariable stateVar)
    {
        // The as-casts leave non-matching fields null, so a variable of none of these types leaves
        // all three null and Go does nothing.
        m_bool = stateVar as StateBool;
        m_int = stateVar as StateInt;
        m_string = stateVar as StateString;
        m_newStringValue = string.Empty;
    }
    
    public void Go()
    {
        // Every assigned field is applied, so if several were set in the inspector, all of them
        // change.
        if(m_bool != null)
        {
            switch(m_boolMode)
            {
            case SetBoolMode.SetTrue: m_bool.Value = true; break;
            case SetBoolMode.SetFalse: m_bool.Value = false; break;
            }
        }
        
        if(m_int != null)
        {
            switch(m_intMode)
            {
            case SetIntMode.Increment: m_int.Value++; break;
            case SetIntMode.Set: m_int.Value = m_newIntValue; break;
            }
        }
        
        if(m_string != null)
        {
            m_string.Value = m_newStringValue;
        }
    }
    
    public StateVariable Relevant()
    {
        if (m_bool != null)
        {
            return m_bool;
        }
        if (m_int != null)
        {
            return m_int;
        }
        if (m_string != null)
        {
            return m_string;
        }
        return null;
    }
    
    public void Reset()
    {
        m_bool = null;
        m_int = null;
        m_string = null;
        m_boolMode = SetBoolMode.SetTrue;
        m_intMode = SetIntMode.Increment;
        m_newIntValue = 0;
        m_newStringValue = string.Empty;
    }
    
    public StateBool m_bool;
    public SetBoolMode m_boolMode;
    
    public StateInt m_int;
    public SetIntMode m_intMode;
    public int m_newIntValue;
    
    public StateString m_string;
    public string m_newStringValue;
}
