using UnityEngine;

/// <summary>
/// A single cell of the bridge grid, holding the piece type it expects.
/// </summary>
public class BridgePieceHotspot : MonoBehaviour
{
	#region member variables
	[SerializeField] int m_gridX = 0;		// Which column on the bridge grid is this hotspot in
	[SerializeField] int m_gridY = 0;		// Which row on the bridge grid is this hotspot in
	[SerializeField] BridgePieceType m_targetPieceType = default(BridgePieceType);	// The target piece for this hotspot
	[SerializeField] Sprite m_sprite = null;	// The sprite to show when a piece is placed on top of this hotspot
	[SerializeField] Sprite m_maskSprite = null; // Mask for the sprite to show, so only the one element shows, not the whole tower
	
	BridgePuzzle m_puzzle = null;
	bool m_bPlaced = false;
	
	#endregion
	
	#region properties
	public int GridX { get { return m_gridX; } }
	public int GridY { get { return m_gridY; } }
	public BridgePieceType TargetPieceType { get { return m_targetPieceType; } }
	
	/// <summary>
	/// Cells whose target is Empty count as placed from the start, so the completion check skips
	/// them.
	/// </summary>
	public bool Placed	// True if a piece has been plunked down on top of this hotspot
	{ 
		get { return m_bPlaced || TargetPieceType == BridgePieceType.Empty; }
	}
	#endregion
	
	#region methods
	/// <summary>
	/// Registers itself in the puzzle grid; the puzzle must have built that grid in Awake before
	/// this runs.
	/// </summary>
	public void Init(BridgePuzzle puzzle)
	{
		m_puzzle = puzzle;
		m_puzzle.LinkPlayfieldHotspot(m_gridX, m_gridY, this);
		if(m_sprite)
		{
			m_sprite.renderer.enabled = false;
		}
		if(m_maskSprite)
		{
			m_maskSprite.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Placed cells keep their sprites showing, so highlighting and unhighlighting leave them
	/// alone.
	/// </summary>
	public void Highlight()
	{
		if(m_bPlaced) return;
		if(m_sprite)
		{
			m_sprite.renderer.enabled = true;
		}
		if(m_maskSprite)
		{
			m_maskSprite.renderer.enabled = true;
		}
	}
	
	public void Unhighlight()
	{
		if(m_bPlaced) return;
		if(m_sprite)
		{
			m_sprite.renderer.enabled = false;
		}
		if(m_maskSprite)
		{
			m_maskSprite.renderer.enabled = false;
		}
	}
	
	public void Place()
	{
		m_bPlaced = true;
		if(m_sprite)
		{
			m_sprite.renderer.enabled = true;
		}
		if(m_maskSprite)
		{
			m_maskSprite.renderer.enabled = true;
		}
	}
	
	public void Reset()
	{
		m_bPlaced = false;
		if(m_sprite)
		{
			m_sprite.renderer.enabled = false;
		}
		if(m_maskSprite)
		{
			m_maskSprite.renderer.enabled = false;
		}
	}
	
	/// <summary>
	/// Each hotspot clears the puzzle's hovered reference only if that reference is itself, so
	/// switching hotspots does not erase the new one.
	/// </summary>
	void Update()
	{
		if(HybridInput.LastHovered == gameObject)
		{
			m_puzzle.LastHoveredHotspot = this;
		}
		else
		{
			if(m_puzzle.LastHoveredHotspot == this)
			{
				m_puzzle.LastHoveredHotspot = null;
			}
		}
	}
	
	void OnInputUp()
	{
		if(m_puzzle.CanBeActive == false) return;
		m_puzzle.SelectPlayfieldHotspot();
	}
	#endregion
}
