using UnityEngine;

/// <summary>
/// A book the player picks up; its carried and shelved image is drawn by its correct spot.
/// </summary>
public class BookshelfBook : MonoBehaviour
{
	#region member variables
	[SerializeField] BookshelfSpot m_correctSpot = null;
	[SerializeField] Sprite m_sprite = null;
	
	BookshelfPuzzle m_puzzle = null;
	Material m_normalMaterial = null;
	Material m_transparentMaterial = null;
	Vector3 m_originalPosition;
	#endregion
	
	#region properties
	public BookshelfSpot CorrectSpot { get { return m_correctSpot; } }
	#endregion
	
	void Start()
	{
		m_originalPosition = m_sprite.transform.position;
		// Copies are made so the transparent version does not change the shared material; the
		// transparent one has half the original alpha.
		m_normalMaterial = new Material(m_sprite.renderer.material);
		Color originalColor = m_normalMaterial.color;
		m_transparentMaterial = new Material(m_sprite.renderer.material);
		m_transparentMaterial.color = new Color(originalColor.r, originalColor.g, originalColor.b, originalColor.a / 2.0f);
	}
	
	#region methods
	public void Init(BookshelfPuzzle puzzle)
	{
		m_puzzle = puzzle;
	}
	
	/// <summary>
	/// Call this with the currently selected book, or null when none is held.
	/// </summary>
	public void UpdateAppearance(BookshelfBook book)
	{
		if(m_correctSpot.BookInPlace)
		{
			// Book is in its place, can't be pickeed up, and don't show this book's sprite
			collider.enabled = false;
			m_sprite.renderer.enabled = false;
		}
		else if(book == null)
		{
			// This book is available to pick up, don't change the look of the sprite
			collider.enabled = true;
			m_sprite.renderer.enabled = true;
		}
		else if(this == book)
		{
			// This book has been selected, hide its sprite while it is carried
			collider.enabled = true;
			m_sprite.renderer.enabled = false;
		}
		else
		{
			// Another book has been selected, keep showing this one
			collider.enabled = true;
			m_sprite.renderer.enabled = true;
		}
	}
	
	/// <summary>
	/// Moving the book moves its spot's sprite, which displays the carried book.
	/// </summary>
	public void UpdatePosition(Vector3 position)
	{
		m_correctSpot.UpdatePosition(position);
	}
	
	public void ResetPosition()
	{
		m_correctSpot.ResetPosition();
	}

	void OnInputDown()
	{
		if(m_puzzle.CanBeActive == false) return;
		
		m_puzzle.BookSelected(this);
	}
	#endregion
}
