/*
 * Acts as a bridge-piece source with a limited stock: it shows how many pieces remain as "xN" and
 * offers itself to the puzzle when pressed. It also answers which element fills each cell of its
 * 3x3 shape. Shapes are stored in a static dictionary keyed by piece ID. The first Awake fills it,
 * and every instance then shares it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BridgePieceDefinition : MonoBehaviour
{
	#region member variables
	/// <summary>
	/// Picks this piece's shape from s_pieceDefinitions, so the ID needs an entry in DefinePieces.
	/// </summary>
	[SerializeField] BridgePieceID m_pieceID = default(BridgePieceID);
	[SerializeField] int m_numPieces = 0;
	[SerializeField] PixelCorrectSpriteText m_quantityText = null;
	
	BridgePuzzle m_puzzle = null;
	/// <summary>
	/// The remaining stock is m_numPieces minus this count.
	/// </summary>
	int m_numPiecesUsed = 0;
	
	/// <summary>
	/// Captured in Init, this is where Return snaps the piece back after it has been dragged.
	/// </summary>
	Vector3 m_startPosition;
	
	/// <summary>
	/// Lets only the first Awake run DefinePieces, because adding the same key to the dictionary a
	/// second time throws ArgumentException.
	/// </summary>
	static bool s_bPiecesDefined = false;
	static Dictionary<BridgePieceID, BridgePieceType[,]> s_pieceDefinitions =
		new Dictionary<BridgePieceID, BridgePieceType[,]>();
		
	public AudioClip SelectClip;
	#endregion
	
	#region methods
	public void Init(BridgePuzzle puzzle)
	{
		m_puzzle = puzzle;
		
		m_startPosition = transform.position;
		
		m_quantityText.Text = "x" + (m_numPieces - m_numPiecesUsed).ToString();
	}
	
	/// <summary>
	/// Arrays are indexed row first, so x is the column and y is the row, each from 0 to 2. For
	/// example, VerticalTwoToothpicksOneMarshMallow gives ToothpickV at (1,0) and Marshmallow at
	/// (1,1).
	/// </summary>
	public BridgePieceType GetPieceTypeAt(int x, int y)
	{
		return s_pieceDefinitions[m_pieceID][y, x];
	}
	
	/// <summary>
	/// With a stock of 3, the first use shows "x2" and the third hides the renderer and clears the
	/// text.
	/// </summary>
	public void PieceUsed()
	{
		++m_numPiecesUsed;
		
		if(m_numPieces - m_numPiecesUsed <= 0)
		{
			renderer.enabled = false;
			m_quantityText.Text = string.Empty;
		}
		else
		{
			m_quantityText.Text = "x" + (m_numPieces - m_numPiecesUsed).ToString();
		}
	}
	
	/// <summary>
	/// Restores the full stock and visibility but does not move the piece; BridgePuzzle.Reset calls
	/// Return for that separately.
	/// </summary>
	public void Reset()
	{
		m_numPiecesUsed = 0;
		renderer.enabled = true;
		m_quantityText.Text = "x" + (m_numPieces - m_numPiecesUsed).ToString();
	}
	
	public void Return()
	{
		transform.position = m_startPosition;
	}
	
	void Awake()
	{
		if(s_bPiecesDefined == false)
		{
			DefinePieces();
		}
	}
	
	void OnInputDown()
	{
		if(m_puzzle.CanBeActive == false) return;
		// Presses are ignored once the stock is used up, even though the collider is not switched
		// off.
		if(m_numPieces - m_numPiecesUsed <= 0) return;
		
		m_puzzle.SelectBridgePiece(this);		
		if(SelectClip != null) AudioManager.PlaySFX(SelectClip);
	}
	
	/// <summary>
	/// Row i and column j of each grid land on playfield cell (GridX + j - 1, GridY + i - 1), so
	/// centre cell [1,1] sits on the hovered hotspot.
	/// </summary>
	void DefinePieces()
	{
		s_pieceDefinitions.Add(BridgePieceID.MarshmallowWithToothpicks,
			new BridgePieceType[,]
			{
				{BridgePieceType.Empty, BridgePieceType.Empty, BridgePieceType.Empty},
				{BridgePieceType.Empty, BridgePieceType.ToothpickV, BridgePieceType.Empty},
				{BridgePieceType.Empty, BridgePieceType.Empty, BridgePieceType.Empty}
			});
		s_pieceDefinitions.Add(BridgePieceID.VerticalTwoToothpicksOneMarshMallow,
			new BridgePieceType[,]
			{
				{BridgePieceType.Empty, BridgePieceType.ToothpickV, BridgePieceType.Empty},
				{BridgePieceType.Empty, BridgePieceType.Marshmallow, BridgePieceType.Empty},
				{BridgePieceType.Empty, BridgePieceType.ToothpickV, BridgePieceType.Empty}
			});
		s_pieceDefinitions.Add(BridgePieceID.CornerToothpicksOneMarshmallow,
			new BridgePieceType[,]
			{
				{BridgePieceType.Empty, BridgePieceType.Empty, BridgePieceType.Empty},
				{BridgePieceType.Empty, BridgePieceType.Marshmallow, BridgePieceType.ToothpickH},
				{BridgePieceType.Empty, BridgePieceType.ToothpickV, BridgePieceType.Empty}
			});
		s_pieceDefinitions.Add(BridgePieceID.UpsideDownT,
			new BridgePieceType[,]
			{
				{BridgePieceType.Empty, BridgePieceType.Empty, BridgePieceType.Empty},
				{BridgePieceType.Marshmallow, BridgePieceType.ToothpickH, BridgePieceType.Marshmallow},
				{BridgePieceType.ToothpickV, BridgePieceType.Empty, BridgePieceType.Empty}
			});
		s_pieceDefinitions.Add(BridgePieceID.TPlus,
			new BridgePieceType[,]
			{
				{BridgePieceType.Empty, BridgePieceType.ToothpickV, BridgePieceType.Empty},
				{BridgePieceType.ToothpickH, BridgePieceType.Marshmallow, BridgePieceType.Empty},
				{BridgePieceType.Empty, BridgePieceType.ToothpickV, BridgePieceType.Empty}
			});
		s_pieceDefinitions.Add(BridgePieceID.MirroredL,
			new BridgePieceType[,]
			{
				{BridgePieceType.Empty, BridgePieceType.Empty, BridgePieceType.Empty},
				{BridgePieceType.ToothpickH, BridgePieceType.Marshmallow, BridgePieceType.Empty},
				{BridgePieceType.Empty, BridgePieceType.ToothpickV, BridgePieceType.Empty}
			});

		s_bPiecesDefined = true;
	}
	#endregion
}
