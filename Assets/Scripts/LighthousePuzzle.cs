using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Completes only after every shape has finished its move and all shapes show their victory type.
/// </summary>
public class LighthousePuzzle : Puzzle,IStateListener
{


	public StateBool m_puzzleEnableState; //if specified, we obey this state before enabling our puzzle;

    public StateBool m_puzzleCompleteState; //we check this to see if we're complete

    public Sprite[] m_shapeTypes; //index into me via LighthousePuzzleShapeType

    public LighthousePuzzleShape[] m_shapes; //in the order you want them rotated

    List<LighthousePuzzleShape> m_movingShapes = new List<LighthousePuzzleShape>(); //for assuring they've all stopped moving

	/// <summary>
	/// The enable state is optional; without it the puzzle is enabled until the complete state is
	/// set.
	/// </summary>
	private bool IsEnabled()
	{
		if(m_puzzleEnableState)
		return m_puzzleEnableState.Value && !m_puzzleCompleteState.Value;
		else
		return !m_puzzleCompleteState.Value;
	}
    public override bool CanBeActive
    {
        get { return IsEnabled(); }
    }

    public void Reset()
    {
        // Resetting mid-rotation would be undone when the move coroutines repaint their shapes,
        // and the moving list would still block completion.
        if (m_movingShapes.Count > 0) return; //don't reset while shapes are moving

        foreach (LighthousePuzzleShape shape in m_shapes)
            shape.Reset();
    }


    protected override void Start()
    {
		if (m_puzzleEnableState)
			StateManager.Subscribe(m_puzzleEnableState, this); 
		
		base.Start();
    }

    protected override void OnDestroy()
    {
        if (m_puzzleEnableState)
            StateManager.Unsubscribe(m_puzzleEnableState, this);
        base.OnDestroy();
    }

    /// <summary>
    /// Only ever switches the puzzle on; losing the enable state does not deactivate it here.
    /// </summary>
    public void OnStateChange()
    {
        if (CanBeActive)
            Active = true;
    }

    public SpriteUV GetSpriteUVForShapeType(int shapeType)
    {
        return m_shapeTypes[shapeType].GetSpriteUV();
    }

    public void ShapeMoving(LighthousePuzzleShape shape)
    {
        m_movingShapes.Add(shape);
    }

    /// <summary>
    /// Completion is checked once, when the last moving shape stops, so a full rotation fires at
    /// most one check.
    /// </summary>
    public void ShapeDoneMoving(LighthousePuzzleShape shape)
    {
        m_movingShapes.Remove(shape);
        if (m_movingShapes.Count == 0 && IsComplete())
        {
            StartCoroutine(OnCompleted());
        }
    }

    bool IsComplete()
    {
        foreach (LighthousePuzzleShape shape in m_shapes)
        {
            if (!shape.IsComplete()) return false;
        }
        return true;
    }

}
