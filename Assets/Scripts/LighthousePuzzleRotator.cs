/*
 * On a press, moves each shape type one slot forward along m_shapes, with the last wrapping round
 * to the first, and animates each shape toward the next slot. Nothing happens while the puzzle
 * cannot be active.
 */
using UnityEngine;


public class LighthousePuzzleRotator : MonoBehaviour
{
    public LighthousePuzzle m_puzzle;
    public LighthousePuzzleShape[] m_shapes;
	
	public AudioClip RotateClip;
	
    public void OnInputDown(Vector2 position)
    {
        if (!m_puzzle.CanBeActive) return;

        // Types are copied first so that every assignment reads the values from before the
        // rotation.
        int[] types = new int[m_shapes.Length];

        for (int i = 0; i < m_shapes.Length; i++)
            types[i] = m_shapes[i].shapeType;

        //play the audio here...
        if(RotateClip != null) AudioManager.PlaySFX(RotateClip);

        for (int i = 1; i < m_shapes.Length; i++)
        {
            m_shapes[i].shapeType = types[i - 1];
            m_shapes[i - 1].MoveTo(m_shapes[i], this);
        }

        m_shapes[0].shapeType = types[types.Length - 1];
        m_shapes[m_shapes.Length - 1].MoveTo(m_shapes[0], this);
    }
}
