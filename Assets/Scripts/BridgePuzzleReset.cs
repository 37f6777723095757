/*
 * Pressing this object resets the linked bridge puzzle.
 */
using UnityEngine;

public class BridgePuzzleReset : MonoBehaviour
{
	#region member variables
	[SerializeField] BridgePuzzle m_puzzle = null;
	#endregion
	
	#region methods
	void OnInputUp()
	{
		m_puzzle.Reset();
	}
	#endregion
}
