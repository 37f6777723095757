/*
 * Runs a book-sorting puzzle. Books report presses through BookSelected and spots report releases
 * through SpotSelected, while the puzzle holds the one selected book. While a book is held, Update
 * drags that book's correct spot sprite to the pointer. Picking a spot either marks it filled,
 * when it is the held book's correct spot, or plays a failure sound; either way the selection is
 * then dropped. Start must hand the puzzle to every book and spot before input arrives, because
 * their handlers read that reference.
 */
using UnityEngine;
using System;

public class BookshelfPuzzle : Puzzle, IStateListener
{
	#region member variables
	[SerializeField] StateBool m_puzzleEnableState = null;
	[SerializeField] StateBool m_puzzleCompleteState = null;
	
	[SerializeField] BookshelfBook[] m_books = null;
	[SerializeField] BookshelfSpot[] m_spots = null;
	
	[SerializeField] SubtitledAudio[] m_spotClickSubtitles = null;
	[SerializeField] AudioClip[] m_pickupSounds = null;
	[SerializeField] AudioClip[] m_goodUseSounds = null;
	[SerializeField] AudioClip[] m_badUseSounds = null;
	
	BookshelfBook m_selectedBook = null;
	#endregion
	
	#region properties
	public BookshelfBook SelectedBook { get { return m_selectedBook; } }
	
	/// <summary>
	/// The puzzle is enabled when the optional enable state is true or unassigned and the
	/// completion state is false. m_puzzleCompleteState is read on both paths, so it needs an
	/// assignment.
	/// </summary>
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
	
	public void BookSelected(BookshelfBook bookSelected)
	{
		// Pressing the book that is already held changes nothing and does not replay the pickup
		// sound.
		if(m_selectedBook != bookSelected)
		{
			SetSelectedBook(bookSelected);
			AudioManager.PlaySFX(m_pickupSounds);
		}
	}
	
	public void SpotSelected(BookshelfSpot spotSelected)
	{
		// With no book in hand, a spot press only plays a hint subtitle and skips the completion
		// check.
		if(m_selectedBook == null)
		{
			Subtitles.PlaySubtitle(m_spotClickSubtitles);
			return;
		}
		else if(m_selectedBook.CorrectSpot == spotSelected)
		{
			spotSelected.BookInPlace = true;
			AudioManager.PlaySFX(m_goodUseSounds);
		}
		else
		{
			AudioManager.PlaySFX(m_badUseSounds);
		}
		
		// The selection clears after right and wrong guesses alike. A spot just marked in place
		// keeps its sprite UV through ResetPosition because BookInPlace is already true.
		SetSelectedBook(null);
		
		if(Array.TrueForAll(m_spots, spot => spot.BookInPlace))
		{
			StartCoroutine(OnCompleted());
		}
	}
	
	protected override void Start()
	{
		Array.ForEach(m_books, book => book.Init(this));
		Array.ForEach(m_spots, spot => spot.Init(this));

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
	
	void Update()
	{
		if(m_selectedBook == null) return;
		Vector2 pos = HybridInput.LastInputPosition;
		// BookshelfBook.UpdatePosition forwards to its correct spot, so the sprite being dragged
		// is the spot's sprite, placed at a fixed z of -100.
		m_selectedBook.UpdatePosition(new Vector3(pos.x, pos.y, -100.0f));
	}
	
	/// <summary>
	/// The old selection must be reset before it is replaced; otherwise its spot sprite stays stuck
	/// at the pointer. Afterwards every book re-checks its visibility against the new selection.
	/// </summary>
	void SetSelectedBook(BookshelfBook selectedBook)
	{
		if(m_selectedBook != null)
		{
			m_selectedBook.ResetPosition();
		}
		m_selectedBook = selectedBook;
		Array.ForEach(m_books, book => book.UpdateAppearance(m_selectedBook));
	}

	/// <summary>
	/// An input-up on this object drops the held book without judging any spot.
	/// </summary>
	void OnInputUp()
	{
		if(CanBeActive == false) return;
		if(m_selectedBook != null)
		{
			SetSelectedBook(null);
		}
	}
	#endregion
}
