/*
 * Holds the text fields of the guide's base prefab; the guide pushes titles and the page number
 * here, and each setter skips an unassigned field.
 */
using UnityEngine;

public class StrategyGuideBase : MonoBehaviour {
	public PixelCorrectSpriteText		m_chapterTitle;

	public PixelCorrectSpriteText		m_pageTitle;
	public PixelCorrectSpriteText		m_pageNumber;

	public void SetChapterTitle(string title) {
		if (m_chapterTitle != null) {
			m_chapterTitle.Text = title;
		}
	}

	public void SetPageTitle(string title) {
		if (m_pageTitle != null) {
			m_pageTitle.Text = title;
		}
	}

	public void SetPageNumber(int number) {
		if (m_pageNumber != null) {
			if (number < 0) {
				m_pageNumber.Text = string.Empty;
			} else {
				// Page numbers are stored from 0 but shown from 1; a negative number clears the
				// field.
				m_pageNumber.Text = (number + 1).ToString();
			}
		}
	}
}
