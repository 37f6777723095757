/*
 * Runs a grid-placement puzzle. Selecting a piece source makes it follow the pointer. Each frame,
 * the piece's 3x3 shape is tested against the playfield, centred on the hovered hotspot, and
 * matching cells are highlighted. Releasing on a hotspot places the piece if that test passes.
 * Hotspots register into m_playfield during Start, so Awake must allocate it first. The puzzle
 * completes when every hotspot reports Placed, which hotspots with an Empty target always do.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BridgePuzzle : Puzzle, IStateListener
{
	#region member variables
	[SerializeField] StateBool m_puzzleEnableState = null;
	[SerializeField] StateBool m_puzzleCompleteState = null;
	
	/// <summary>
	/// These must enclose every hotspot's GridX and GridY, or LinkPlayfieldHotspot indexes outside
	/// the array.
	/// </summary>
	[SerializeField] int m_playfieldWidth = 0;
	[SerializeField] int m_playfieldHeight = 0;
	
	[SerializeField] BridgePieceDefinition[] m_pieceDefinitions = null;
	[SerializeField] BridgePieceHotspot[] m_pieceHotspots = null;
	
	BridgePieceDefinition m_selectedPieceDefinition = null;
	
	BridgePieceHotspot[,] m_playfield;
	
	/// <summary>
	/// Hotspots set and clear this themselves in their own Update, based on
	/// HybridInput.LastHovered.
	/// </summary>
	BridgePieceHotspot m_lastHoveredHotspot = null;
	/// <summary>
	/// Holds the cells matched by the latest SelectedPieceCanBePlaced call. Update's highlighting
	/// and the placement step both use it, so it is recomputed right before each use.
	/// </summary>
	List<BridgePieceHotspot> m_piecesToHighlight = new List<BridgePieceHotspot>();

	public AudioClip ResetClip;
	public AudioClip PlaceClip;
	#endregion
	
	#region properties
	private bool IsEnabled()
	{
		if(m_puzzleEnableState)
		{
			return m_puzzleEnableState.Value && !m_puzzleCompleteState.Value;
		}
		else
		{
			return !m_puzzleCompleteState.Value;
		}
	}
	
	public BridgePieceHotspot LastHoveredHotspot
	{
		get { return m_lastHoveredHotspot; }
		set { m_lastHoveredHotspot = value; }
	}
	
	public override bool CanBeActive
	{
		get { return IsEnabled(); }
	}
	#endregion
	
	#region methods
	public void OnStateChange()
	{
		if(CanBeActive)
		{
			Active = true;
		}
	}
	
	/// <summary>
	/// Works as a toggle: pressing the held piece again sends it home and deselects it. Pressing a
	/// different piece returns the old one first.
	/// </summary>
	public void SelectBridgePiece(BridgePieceDefinition bridgePiece)
	{
		if(m_selectedPieceDefinition == bridgePiece)
		{
			m_selectedPieceDefinition.Return();
			m_selectedPieceDefinition = null;
		}
		else
		{
			if(m_selectedPieceDefinition != null)
			{
				m_selectedPieceDefinition.Return();
			}
			m_selectedPieceDefinition = bridgePiece;
		}
	}
	
	/// <summary>
	/// Indexed [y, x] to match the row-first layout of the piece shapes.
	/// </summary>
	public void LinkPlayfieldHotspot(int x, int y, BridgePieceHotspot hotspot)
	{
		m_playfield[y, x] = hotspot;
	}
	
	public void SelectPlayfieldHotspot()
	{
		if(m_selectedPieceDefinition == null || LastHoveredHotspot == null) return;
		
		// The match is recomputed here, not reused from Update, so the list matches the hotspot
		// hovered at release.
		if(SelectedPieceCanBePlaced())
		{
			// Places every matched cell, then spends one piece from the stock and sends the source
			// back to its start.
			m_piecesToHighlight.ForEach(piece => piece.Place());
			m_piecesToHighlight.Clear();
			
			m_selectedPieceDefinition.PieceUsed();
			m_selectedPieceDefinition.Return();
			m_selectedPieceDefinition = null;
			
			if(PlaceClip != null)
			{
				AudioManager.PlaySFX(PlaceClip);
			}
			
			if(Array.TrueForAll(m_pieceHotspots, hotspot => hotspot.Placed))
			{
				StartCoroutine(OnCompleted());
			}
		}
	}
	
	public void Reset()
	{
		Array.ForEach(m_pieceDefinitions, piece => piece.Reset());
		Array.ForEach(m_pieceHotspots, hotspot => hotspot.Reset());
		
		if(m_selectedPieceDefinition)
		{
			m_selectedPieceDefinition.Return();
		}
		m_selectedPieceDefinition = null;
		
		if(ResetClip != null)
		{
			AudioManager.PlaySFX(ResetClip);
		}
	}
	
	/// <summary>
	/// The held piece follows the pointer first, and then the highlight is rebuilt. Clearing all
	/// highlights before redrawing removes last frame's cells; placed cells ignore Unhighlight.
	/// </summary>
	protected override void Update()
	{
		base.Update();
		
		if(m_selectedPieceDefinition != null)
		{
			Vector2 pos = HybridInput.LastInputPosition;
			m_selectedPieceDefinition.transform.position = new Vector3(pos.x, pos.y, m_selectedPieceDefinition.transform.position.z);
		}
		
		if(m_selectedPieceDefinition == null || LastHoveredHotspot == null)
		{
			UnhighlightAll();
			return;
		}
		
		if(SelectedPieceCanBePlaced())
		{
			UnhighlightAll();
			HighlightSelectedPiece();
	     }
		else
		{
			UnhighlightAll();
		}
	}
	
	/// <summary>
	/// Each non-empty shape cell (j,i) must map to an in-bounds grid cell whose target type matches
	/// and that is not yet placed. Any failure empties the list and returns false. For example,
	/// with VerticalTwoToothpicksOneMarshMallow hovered at (2,2), the shape cells map to (2,1),
	/// (2,2) and (2,3), which need ToothpickV, Marshmallow and ToothpickV.
	/// </summary>
	bool SelectedPieceCanBePlaced()
	{
		m_piecesToHighlight.Clear();
		
		for(int i = 0; i < 3; ++i)
		{
			for(int j = 0; j < 3; ++j)
			{
				BridgePieceType checkAgainstType = m_selectedPieceDefinition.GetPieceTypeAt(j, i);
				if(checkAgainstType == BridgePieceType.Empty) continue;
				
				int gridX = m_lastHoveredHotspot.GridX + j - 1;
				int gridY = m_lastHoveredHotspot.GridY + i - 1;
				// Bounds are checked before indexing so that shapes overhanging the edge are
				// rejected rather than throwing.
				if(gridX < 0 || gridX >= m_playfieldWidth || gridY < 0 || gridY >= m_playfieldHeight)
				{
					m_piecesToHighlight.Clear();
					return false;
				}
				if(m_playfield[gridY, gridX].TargetPieceType != checkAgainstType)
				{
					m_piecesToHighlight.Clear();
					return false;
				}
				if(m_playfield[gridY, gridX].Placed)
				{
					m_piecesToHighlight.Clear();
					return false;
				}
				m_piecesToHighlight.Add(m_playfield[gridY, gridX]);
			}
		}
		return true;
	}
	
	void HighlightSelectedPiece()
	{
		m_piecesToHighlight.ForEach(x => x.Highlight());
	}
	
	void UnhighlightAll()
	{
		Array.ForEach(m_pieceHotspots, hotspot => hotspot.Unhighlight());
	}
	
	/// <summary>
	/// Allocated in Awake because hotspots fill it from this object's Start.
	/// </summary>
	void Awake()
	{
		m_playfield = new BridgePieceHotspot[m_playfieldHeight, m_playfieldWidth];
	}
	
	
	protected override void Start()
	{
		Array.ForEach(m_pieceDefinitions, piece => piece.Init(this));
		Array.ForEach(m_pieceHotspots, hotspot => hotspot.Init(this));
		
		if(m_puzzleEnableState)
		{
			StateManager.Subscribe(m_puzzleEnableState, this);
		}
		base.Start();
	}
	
	protected override void OnDestroy()
	{
		if(m_puzzleEnableState)
		{
			StateManager.Unsubscribe(m_puzzleEnableState, this);
		}
		base.OnDestroy();
	}
	#endregion
}
