/*
 * Releasing input on this object asks the linked puzzle to reset its shapes.
 */
using UnityEngine;

public class LighthousePuzzleResetButton : MonoBehaviour
{
	public LighthousePuzzle m_puzzle;


    public void OnInputUp()
    {
        m_puzzle.Reset();
    }
}
