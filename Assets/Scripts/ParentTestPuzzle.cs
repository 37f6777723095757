/*
 * A test puzzle that becomes active once the base puzzle allows it and every configured StateBool
 * checker passes, and that then enables its complete button. Pressing the button calls CheckWin,
 * which deactivates the puzzle and runs the completion action queue if one is set.
 */
using UnityEngine;


public class ParentTestPuzzle: Puzzle, IStateListener
{
	[SerializeField] StateBool[] m_missingStates;
	StateVariableChecker[] m_missingStatesVC;
	
	[SerializeField] TestCompleteButton m_completeButton; 

	#region methods
	// Use this for initialization
	protected override void Start() 
	{
		//subscribe to each missing state
		foreach(StateBool missingState in m_missingStates)
			StateManager.Subscribe(missingState, this);
		
		//we also want an array of some member class that checks requirements, etc
		m_missingStatesVC = new StateVariableChecker[m_missingStates.Length];
		for (int i = 0; i < m_missingStates.Length; i++)
			m_missingStatesVC[i] = new StateVariableChecker(m_missingStates[i]);
		
		
		base.Start();
		// Enables the button when the base Start has already left the puzzle active, without
		// waiting for a state change.
		if (Active)
			m_completeButton.Enabled();
	}
	
	public override bool CanBeActive 
	{
		get { return base.CanBeActive && AllMissingStates(); } 
	}
	
	private bool AllMissingStates()
	{
		// With no missing states configured this returns true.
		foreach(StateVariableChecker missingState in m_missingStatesVC)
			if (!missingState.Check())
				return false;
				
		return true;
	}
		
	protected void OnDestroy()
	{
		foreach (StateBool missingState in m_missingStates)
			StateManager.Unsubscribe(missingState, this);
	}
	
	
	#region IStateListener implementation
	public void OnStateChange()
	{		
		if (CanBeActive)
		{
			Active = true;
			m_completeButton.Enabled();
		}
	}
	#endregion
	
	
	public void CheckWin()
	{
		Active = false;
		
		if(m_actionQueueOnCompleted)
			m_actionQueueOnCompleted.StartActionQueue();
	}
	#endregion	
}
