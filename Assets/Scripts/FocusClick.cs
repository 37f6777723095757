/*
 * Works as an input interloper. While active it absorbs every release except releases on objects
 * whose names are in m_focusNames, and it hides the linked tutorial on any release. Update
 * re-registers it whenever another interloper takes over, so it keeps focus until Unregister
 * clears m_bActive and releases HybridInput if it still holds it.
 */
using UnityEngine;
using System.Collections.Generic;

public class FocusClick : MonoBehaviour, IInputInterloper 
{
	public List<string>	m_focusNames;
	public JillTutorial	m_tutorial;
	
	private bool	m_bActive = false;
	
	public void Register()
	{
		Debug.Log("Registered FocusClick");
		m_bActive = true;
		HybridInput.RegisterInterloper(this);		
	}
	
	protected void Update()
	{
		if( HybridInput.CurrentInterloper != this && m_bActive )
		{
			Debug.Log("Focus Click Lost Focus... Focus Restored");
			HybridInput.RegisterInterloper(this);
		}
	}

	public void Unregister()
	{
		Debug.Log("Deregistered FocusClick");
		m_bActive = false;
		if (HybridInput.CurrentInterloper != null && HybridInput.CurrentInterloper == this)
		{
			HybridInput.RegisterInterloper(null);
		}
	}
	
    public bool InputUp( Vector2 inputPosition, GameObject hitObject)
	{
		if(m_tutorial)
			m_tutorial.HideTutorial(false);
		if( hitObject != null && m_focusNames.Contains( hitObject.name ) )
		{
			// Returning false lets a release on a listed object through instead of absorbing it.
			return false;
		}
		Debug.Log("FC Absorb Input");
		return true;
	}

    public bool InputDown( Vector2 inputPosition, GameObject hitObject)
	{
		return false;
	}

    public bool InputDrag( Vector2 inputPosition, GameObject hitObject)
	{
		return false;
	}
}
