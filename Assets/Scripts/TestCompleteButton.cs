/*
 * Passes presses on to the parent puzzle's CheckWin, but only once Enabled has been called.
 */
using UnityEngine;

public class TestCompleteButton : MonoBehaviour {
	
	[SerializeField] ParentTestPuzzle m_parentPuzzle;
	private bool m_bEnabled;
	
	protected void Start()
	{
		
	}
	
	public void Enabled()
	{
		m_bEnabled = true;
	}
	
	public void OnInputDown()
	{
		if (!m_bEnabled) return;
		
		m_parentPuzzle.CheckWin();
	}
}
