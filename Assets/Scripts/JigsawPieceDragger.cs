using UnityEngine;

// Lets the user assemble floating pieces into one draggable object
[AddComponentMenu("Activity/Jigsaw/Dragging Manager")]
[RequireComponent(typeof(Draggable))]
public class JigsawPieceDragger : MonoBehaviour
{
	public JigsawPuzzle ParentPuzzle { get; set; }
	
	/// <summary>
	/// Every child piece checks proximity before detaching, since joins reparent pieces under their
	/// roots.
	/// </summary>
	public void OnDragEnded()
	{
		foreach (JigsawPiece jp in GetComponentsInChildren<JigsawPiece>())
			jp.OnDragEnded();
		
		transform.DetachChildren();
		ParentPuzzle.SortPieces();
		ParentPuzzle.SaveState();
	}
}
