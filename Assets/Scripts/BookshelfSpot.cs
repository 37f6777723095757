using UnityEngine;

/// <summary>
/// A shelf slot whose sprite shows its book while carried and once placed.
/// </summary>
public class BookshelfSpot : MonoBehaviour
{
	#region member variables
	[SerializeField] Sprite m_sprite = null;
	
	BookshelfPuzzle m_puzzle = null;
	bool m_bBookInPlace = false;
	SpriteUV m_spriteUV;
	Vector3 m_originalPosition;
	#endregion
	
	#region properties
	public bool BookInPlace
	{
		get { return m_bBookInPlace; }
		set
		{
			m_bBookInPlace = value;
			// Clearing the image first makes the fade start from empty.
			if(value)	// If setting the book to 'in place', then immediately set the sprite uv to null
			{
				m_sprite.SetSpriteUV(null);
			}
			m_sprite.FadeToSpriteUV(m_bBookInPlace ? m_spriteUV : null, 0.5f);
			collider.enabled = !value;	// Don't let the player pick this up anymore if it's in place
		}
	}
	#endregion
	
	#region methods
	public void Init(BookshelfPuzzle puzzle)
	{
		m_puzzle = puzzle;
		m_originalPosition = m_sprite.transform.position;
	}
	
	public void UpdatePosition(Vector3 position)
	{
		// The image reappears only while a book is being carried.
		if(m_sprite.GetSpriteUV() == null)
		{
			m_sprite.SetSpriteUV(m_spriteUV);
		}
		m_sprite.transform.position = position;
	}
	
	public void ResetPosition()
	{
		if(!m_bBookInPlace)
		{
			m_sprite.SetSpriteUV(null);
		}
		m_sprite.transform.position = m_originalPosition;
	}
	
	/// <summary>
	/// The authored image is saved for later and hidden at start.
	/// </summary>
	void Start()
	{
		BookInPlace = false;
		m_spriteUV = m_sprite.GetSpriteUV();
		m_sprite.SetSpriteUV(null);
	}
	
	void OnInputUp()
	{
		if(m_puzzle.CanBeActive == false) return;
		
		m_puzzle.SpotSelected(this);
	}
	#endregion
}
