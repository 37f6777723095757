/*
 * Runs a paged in-game guide as a scene singleton driven through static properties. Awake numbers
 * every page of every chapter consecutively. The Page setter validates the index, stores it in a
 * state variable, saves the profile and rebuilds the view, while the Open setter gates opening
 * behind the paywall, plays sounds and rebuilds. Rebuilding instantiates a base prefab once while
 * open and swaps the current page's prefab under a page parent; closing destroys both.
 */
using UnityEngine;

[AddComponentMenu("")]
public class StrategyGuide : MonoBehaviour {
	[Localizable]
	public const string		kDemoLockout = "This content is only available in the full version of the game.";

	public static StrategyGuide		s_instance;

	// Properties --------------------------------------------------------------
	private static bool s_open = false;
	public static bool Open { 
		get {
			return s_open;
		}
		set {
			if (s_instance == null) Debug.LogWarning("Trying to open/close strategy guide, but there's no instance yet.");
			// Sounds play only on an actual transition. Opening may be refused by the paywall,
			// returning before s_open changes so the guide stays closed. Reapplying the stored
			// page runs the Page setter while s_open is still false, so that setter's rebuild and
			// sound see a closed guide; the rebuild after s_open is assigned builds the open view.
			// In demo mode an out-of-range stored page shows the lockout message here.
			if (value == false) {
				// Handle close sfx
				if (s_open && s_instance.m_closeSounds.Length > 0) AudioManager.PlaySFX(s_instance.m_closeSounds);
				// Debug Level Switching
				if (!s_open) Debug.Log("### Close Strategy Guide (" + Application.loadedLevelName + ") ###");
			} else if (value == true) {
				// Paywall
				if (GALDEVEXPaywall.IsFullVersionUnlocked() == false && GALDEVEXPaywall.OpenFromCurrentScene()) return;

				// Handle open sfx
				if (!s_open && s_instance.m_openSounds.Length > 0) AudioManager.PlaySFX(s_instance.m_openSounds);
				// Force Update Page Data
				Page = s_instance.m_pageIndex.Value;

				// Debug Level Switching
				if (!s_open) Debug.Log("### Open Strategy Guide (" + Application.loadedLevelName + ") ###");
			}

			// Set Opening
			s_open = value;
			// Update Strategy Guide
			s_instance.UpdateStrategy();
		}
	}

	public static int Page {
		get {
			return s_instance.m_pageIndex.Value;
		}
		set {
			// Valid pages run from 0 to m_totalPages - 1, or to m_demoMaxPage in demo mode; with
			// m_demoMaxPage = 2, pages 0 to 2 are accepted and a request for 3 shows the lockout
			// message. Outside demo mode an out-of-range value is ignored without feedback.
			if (value >= 0 && value < (s_instance.IsDemo ? s_instance.m_demoMaxPage + 1 : s_instance.m_totalPages)) {
				// Set Index, Save Profile
				s_instance.m_pageIndex.Value = value;
				// Every accepted change saves the profile, including reapplying the current page
				// on open.
				ProfileManager.CurrentProfile.Save();
				// Handle turn page sfx
				if (s_open && s_instance.m_turnPageSounds.Length > 0) AudioManager.PlaySFX(s_instance.m_turnPageSounds);
				// Update Strategy Guide
				s_instance.UpdateStrategy();
			}
			else if (s_instance.IsDemo) {
				AcknowledgeMessageWindow.Show(LocalText.Get(kDemoLockout), false);
			}
		}
	}
	/// <summary>
	/// Linear search across all chapters; the first page with a matching name wins, and an unknown
	/// name only logs a warning, leaving the page unchanged.
	/// </summary>
	public static void SetPageByName(string name) {
		foreach (StrategyGuideChapter chapter in s_instance.m_chapters) {
			foreach (StrategyGuidePage page in chapter.m_pages) {
				if (page.m_name == name) {
					Page = page.m_pageNumber;
					return;
				}
			}
		}
		Debug.LogWarning("Did not find page: " + name);
	}

	/// <summary>
	/// NavLeft and NavRight drive the visibility of the Previous and Next buttons.
	/// </summary>
	public static bool NavLeft {
		get {
			return Page > 0;
		}
	}

	public static bool NavRight {
		get {
			return Page < s_instance.m_totalPages - 1;
		}
	}

	// Show/Hide external API --------------------------------------------------
	public static void Hide() {
		// Both external calls do nothing when no guide exists in the scene.
		if (s_instance != null)
			Open = false;
	}
	public static void Show() {
		if (s_instance != null)
			Open = true;
	}

	// Internal Properties -----------------------------------------------------
	private int		m_totalPages = 0;

	/// <summary>
	/// The StrategyGuideBase inside the instantiated base prefab; null while closed, and every
	/// title update checks for that.
	/// </summary>
	private StrategyGuideBase		m_base;

	/// <summary>
	/// Holds the current global page number; the Page property reads and writes only this.
	/// </summary>
	public StateInt												m_pageIndex;

	public AudioClip[]											m_openSounds;
	public AudioClip[]											m_closeSounds;
	public AudioClip[]											m_turnPageSounds;

	public GameObject											m_baseStrategyGuide;

	public Transform											m_baseParent;
	public Transform											m_pageParent;

	public StrategyGuideChapter[]								m_chapters;

	// Demo Settings
	public OptionBool											m_demoGameOption;
	public OptionBool											m_surveyGameOption;

	public int													m_demoMaxPage;
	private bool IsDemo {
		get {
			return m_demoGameOption.Value || m_surveyGameOption.Value;
		}
	}

	// Start/Awake -------------------------------------------------------------
	protected void Awake() {
		// The first guide to wake becomes the singleton; a later one only warns, yet still numbers
		// its own chapters and registers Hide for exit-to-title cleanup again.
		if (s_instance != null) {
			Debug.LogWarning("Multiple instances of StrategyGuide singleton.");
		} else {
			s_instance = this;
		}

		InitializeStrategyGuide();

		SystemGUI.OnExitToTitleCleanup += Hide;

		// suppress interact tips while the Book is open
		InteractTip.Suppressors.Add( delegate
			{
				return Book.Open;
			});

	}

	protected void Start() {
	}

	// Initialization ----------------------------------------------------------
	protected void InitializeStrategyGuide() {
		// Numbers pages consecutively across chapters and records each chapter's first page;
		// chapters of 3 and 2 pages give chapter starts 0 and 3, page numbers 0 to 4 and
		// m_totalPages 5.
		int page = 0;
		for (int i = 0; i < m_chapters.Length; i++) {
			m_chapters[i].m_pageIndex = page;

			m_totalPages += m_chapters[i].m_pages.Length;

			for (int j = 0; j < m_chapters[i].m_pages.Length; j++) {
				m_chapters[i].m_pages[j].m_pageNumber = page;
				page++;
			}
		}
	}

	// Helper Functions --------------------------------------------------------
	protected void UpdateStrategy() {
		if (Open) {
			// The base prefab is created only when its parent is empty, so repeated rebuilds while
			// open reuse it.
			if (m_baseParent.childCount == 0) {
				GameObject obj = (GameObject)Instantiate(m_baseStrategyGuide);

				obj.transform.parent = m_baseParent;
				obj.transform.localPosition = Vector3.zero;

				m_base = obj.GetComponentInChildren<StrategyGuideBase>();
			}

			UpdatePage();
		} else {
			// Closing tears down both the page and the base, and clears m_base so later page
			// updates skip the title setters.
			if (m_pageParent.childCount != 0) {
				foreach (Transform child in m_pageParent) {
					Destroy(child.gameObject);
				}
			}

			if (m_baseParent.childCount != 0) {
				m_base = null;

				foreach (Transform child in m_baseParent) {
					Destroy(child.gameObject);
				}
			}
		}
	}

	protected void UpdatePage() {
		// The previous page object is destroyed before the new one is instantiated.
		if (m_pageParent.childCount != 0) {
			foreach (Transform child in m_pageParent) {
				Destroy(child.gameObject);
			}
		}

		// Chapters are scanned in ascending order, so the first chapter whose end lies past Page
		// contains it; the first branch handles a chapter's opening page, the second any later
		// page.
		for (int i = 0; i < m_chapters.Length; i++) {
			if (Page == m_chapters[i].m_pageIndex) {
				GameObject obj = (GameObject)Instantiate(m_chapters[i].m_pages[0].m_prefab);

				obj.transform.parent = m_pageParent;
				obj.transform.localPosition = Vector3.zero;

				if (m_base != null && m_chapters[i].m_chapterTitle != null) {
					// Titles pass through escape interpretation and then localization; a missing
					// title clears the text.
					m_base.SetChapterTitle(LocalText.Get(Stringx.InterpretEscapeStrings(m_chapters[i].m_chapterTitle.text)));
				} else if (m_base != null) {
					m_base.SetChapterTitle(string.Empty);
				}

				if (m_base != null && m_chapters[i].m_pages[0].m_pageTitle != null) {
					m_base.SetPageTitle(LocalText.Get(Stringx.InterpretEscapeStrings(m_chapters[i].m_pages[0].m_pageTitle.text)));
				} else if (m_base != null) {
					m_base.SetPageTitle(string.Empty);
				}

				if (m_base != null) {
					// A chapter's opening page shows the chapter start number, which equals that
					// page's own number.
					m_base.SetPageNumber(m_chapters[i].m_pageIndex);
				} else if (m_base != null) {
					m_base.SetPageNumber(-1);
				}

				break;
			} else if (Page < (m_chapters[i].m_pageIndex + m_chapters[i].m_pages.Length)) {
				// j is the page's index within the chapter; with chapter starts 0 and 3 and Page
				// 4, chapter 0 fails both tests and chapter 1 gives j = 4 - 3 = 1.
				int j = Page - m_chapters[i].m_pageIndex;

				GameObject obj = (GameObject)Instantiate(m_chapters[i].m_pages[j].m_prefab);

				obj.transform.parent = m_pageParent;
				obj.transform.localPosition = Vector3.zero;

				if (m_base != null && m_chapters[i].m_chapterTitle != null) {
					m_base.SetChapterTitle(LocalText.Get(Stringx.InterpretEscapeStrings(m_chapters[i].m_chapterTitle.text)));
				} else if (m_base != null) {
					m_base.SetChapterTitle(string.Empty);
				}

				if (m_base != null && m_chapters[i].m_pages[j].m_pageTitle != null) {
					m_base.SetPageTitle(LocalText.Get(Stringx.InterpretEscapeStrings(m_chapters[i].m_pages[j].m_pageTitle.text)));
				} else if (m_base != null) {
					m_base.SetPageTitle(string.Empty);
				}

				if (m_base != null) {
					m_base.SetPageNumber(m_chapters[i].m_pages[j].m_pageNumber);
				} else if (m_base != null) {
					m_base.SetPageNumber(-1);
				}

				break;
			}
		}
	}
}

[System.Serializable]
public class StrategyGuideChapter {
	public string				m_name;
	public TaggedText			m_chapterTitle;

	public StrategyGuidePage[]	m_pages;

	/// <summary>
	/// Global number of the chapter's first page, filled in at Awake.
	/// </summary>
	[HideInInspector]
	public int					m_pageIndex;
}

[System.Serializable]
public class StrategyGuidePage {	
	public string				m_name;
	public TaggedText			m_pageTitle;

	public GameObject			m_prefab;

	/// <summary>
	/// Global page number across all chapters, filled in at Awake and used by jump-by-name.
	/// </summary>
	[HideInInspector]
	public int					m_pageNumber;
}
