/*
 * Resets the barrel puzzle on input, but only while it is active and not busy.
 */
using UnityEngine;

public class BarrelReset : MonoBehaviour
{
    [SerializeField] private BarrelParentPuzzle m_parentPuzzle;

    public void OnInputDown()
    {
        if (!m_parentPuzzle.Active)
            return;

        if (m_parentPuzzle.IsBusy())
            return;

        m_parentPuzzle.Reset();
    }
}
