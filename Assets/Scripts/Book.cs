/*
 * A singleton holds the journal pages, records which have been unlocked and in what order, and
 * shows one at a time by instantiating its prefab. Each page's StateBool subscription calls
 * OnStateChange, which ranks newly set pages and rebuilds a sorted display copy with unlocked
 * pages first in unlock order, and m_maxPage as the last unlocked index. Opening the book
 * activates its whole root and jumps to the newest entry if one arrived since the last open. The
 * Page setter is the only path that loads a page and updates the arrow buttons, and recency ranks
 * are saved and loaded as strings through the profile system.
 */
using UnityEngine;
using System;
using System.Collections;

// This component should live on a game object named "Journal Page Container".  It contains all the page data for books.  The children of this game object are instantiated as needed.

[AddComponentMenu("")]
public class Book : MonoBehaviour, IStateListener, IProfileData
{
    #region Static Fields
	private static bool m_bookVisibility = false;
    public static bool Open
	{
		get { return m_bookVisibility; }
		set {
			if (m_instance == null)
			{
				Debug.LogWarning("Trying to open/close book, but there's no instance yet.");
			}
			else {
				// Setting Open to the value it already has does nothing, so the sounds play only
				// on a real change.
				if (value == true && !m_bookVisibility)
				{
					if (m_instance.m_bookOpenSound != null)
					{
						AudioManager.PlaySFX(m_instance.m_bookOpenSound);
					}
					ShowBook();
				}
				if (value == false && m_bookVisibility)
				{
					if (m_instance.m_bookCloseSound != null)
					{
						AudioManager.PlaySFX(m_instance.m_bookCloseSound);
					}
					HideBook();
				}
			}
		}
	}

    /// <summary>
    /// Only the first Awake becomes the instance; later ones log a warning but still register with
    /// the profile and events.
    /// </summary>
    private static Book m_instance;
    public static Transform InstanceTransform { get { return m_instance.transform; } }
    
    private static GameObject m_currentPageObject;
    /// <summary>
    /// Set when a page unlocks outside state loading or after a save loads, and cleared by ShowBook
    /// after it jumps to the newest page.
    /// </summary>
    protected static bool m_newJournalPage;
	#endregion


	#region Public Fields
	public AudioClip        m_bookOpenSound;
    public AudioClip        m_bookCloseSound;
    public AudioClip[]      m_pageTurnSound;
    
    public GameObject       m_journalItems;
    public GUISkin          m_guiSkin;
    public JournalPageData[] m_journalPageData;
    
    public BookPageButton   m_pageLeftButton;
    public BookPageButton   m_pageRightButton;
	#endregion


    #region Implementation of IProfileData (used by UserProfile system)
    
    public string FileName
    {
        get { return "journal"; }
    }
    
    /// <summary>
    /// Resets journal page data when a save file is loaded.
    /// </summary>
    public static void ResetAndHide()
    {
        if (m_instance != null)
        {
            // Passing null only destroys the displayed page object and creates none.
            m_instance.LoadJournalPage(null);
            HideBook();
        }
    }
    
    /// <summary>
    /// Returns the string values of all the journal slots; IEnumerable<string> is the platform-independent version of string[],
    /// this will translate into that under the hood if Serializer platform settings are as expected.
    /// </summary>
    public string[] SaveToStrings()
    {
        string[] strings = new string[m_journalPageData.Length];
        for (int i = 0; i < m_journalPageData.Length; ++i)
        {
            // A rank's place in the array is its only link to its page, so saved data matches only
            // while m_journalPageData keeps the same order.
            strings[i] = m_journalPageData[i].Recency.ToString();
        }
        return strings;
    }
    
    /// <summary>
    /// Restores the string values to their correct journal slots.
    /// </summary>
    public void LoadFromStrings(string[] strings)
    {
        ResetAndHide();
        for (int i = 0; i < strings.Length; ++i)
        {
            // int.Parse throws on an entry that is not a whole number.
            m_journalPageData[i].Recency = int.Parse( strings[i] );
        }
        
        m_newJournalPage = true;
        SortJournalPages();
    }
    #endregion


	#region Internal Fields

    protected JournalPageData[] m_journalsDisplaySorted;
    protected int Page
    {
        get { return m_currentPage; }
        set
        {
            m_currentPage = value;
            // Out-of-range indexes show no page; when nothing is unlocked m_maxPage is -1, so even
            // page 0 shows nothing.
            if (m_currentPage >= 0 && m_currentPage <= m_maxPage)
            {
                LoadJournalPage( m_journalsDisplaySorted[m_currentPage] );
            }
            else
            {
                LoadJournalPage(null);
            }
            CheckPageButtons();
        }
    }
    protected int m_currentPage = 0;
    protected int m_maxPage = 0;
	#endregion


	#region Book Visibility and Page Settings

	protected void Awake()
    {
		if (m_instance != null)
		{
			Debug.LogWarning("Multiple instances of Book singleton.");
		}
		else
		{
			m_instance = this;
		}
		UserProfile.RegisterData(this);
		SystemGUI.OnExitToTitleCleanup += ResetAndHide;
		
		HintStatus.OnHint += delegate() { Open = false; };
		InteractTip.Suppressors.Add(() => Open);
	}

	public static void ShowMostRecentJournalEntry()
	{
		// E.g. with three unlocked pages m_maxPage is 2, so the third sorted page, the newest,
		// loads.
		m_instance.Page = m_instance.m_maxPage;
	}

	public static void NextPage()
	{
		m_instance.Page = m_instance.Page + 1;
	}

	public static void PrevPage()
	{
		m_instance.Page = m_instance.Page - 1;
	}

	private static void HideBook()
	{
		m_bookVisibility = false;
		// The whole root hierarchy is switched, not just this object, so all of the book's UI
		// appears or disappears together.
		m_instance.transform.root.gameObject.SetActiveRecursively(false);
	}

	private static void ShowBook()
	{
		m_bookVisibility = true;
		m_instance.transform.root.gameObject.SetActiveRecursively(true);
		// Re-evaluating before the flag check lets a page unlocked since the last evaluation set
		// m_newJournalPage in time to be shown.
		m_instance.OnStateChange();
		
		if (m_newJournalPage)
		{
			ShowMostRecentJournalEntry();
			m_newJournalPage = false;
		}
	}
	
	public void OnStateChange()
	{
        for (int i = 0; i < m_journalPageData.Length; ++i)
        {
            var jpd = m_journalPageData[i];
            // A page with no StateBool gets rank 0, so it counts as unlocked and sorts with or
            // ahead of pages unlocked later, which get ranks from 1 up.
            if (!jpd.m_var)
            {
                jpd.Recency = 0;
            }
            else if (!jpd.m_var.Value)
            {
                // An unset StateBool puts the page back to -1 even if it had a rank, so it drops
                // out of the unlocked pages.
                jpd.Recency = -1;   // Not recorded yet.
            }
            else if (jpd.Recency < 0)
            {
                // A newly set page gets one past the current last index; e.g. with ranks 0, 1 and
                // 2 (m_maxPage 2) it gets 3 and sorts last. m_maxPage is not updated inside this
                // loop, so two pages set together share a rank and m_tiebreakOrder orders them.
                jpd.Recency = m_maxPage + 1;
                // Ranks assigned while state is loading don't flag a new entry.
                if (!StateManager.Loading) m_newJournalPage = true;
            }
        }
		SortJournalPages();
	}
	#endregion
	
  #region Book Content
	
  	private void Start()
	{
		foreach (var jpd in m_journalPageData)
		{
            // Pages without a StateBool aren't subscribed; they get their rank when another page's
            // change runs OnStateChange.
            if (jpd.m_var != null) StateManager.Subscribe(jpd.m_var, this);
		}
		CheckPageButtons();
	}
	
    /// <summary>
    /// Replaces old content object with new content, and plays a sound.
    /// </summary>
    protected void LoadJournalPage( JournalPageData jp )
    {
        // The old page object is destroyed even when no new page follows.
        if (m_currentPageObject) Destroy(m_currentPageObject);

        if (jp != null)
        {
            // The book's own local position and scale are set to identity while the page is
            // created and parented, then restored, so the page's offset under m_journalItems is
            // worked out as if the book were unmoved and unscaled.
            Vector3 previousScale = transform.localScale;
            Vector3 previousPos = transform.localPosition;

            transform.localPosition = Vector3.zero;
            transform.localScale = Vector3.one;
            
            m_currentPageObject = (GameObject)Instantiate(
                jp.m_prefab,
                Vector3.zero,
                Quaternion.identity);
            m_currentPageObject.transform.parent = m_journalItems.transform;
            // Moves the page 70 units along its own negative z after parenting.
            m_currentPageObject.transform.Translate( new Vector3(0, 0, -70) );

            if (m_pageTurnSound.Length > 0)
            {
                AudioManager.PlaySFX(m_pageTurnSound);
            }
            transform.localPosition = previousPos;
            transform.localScale = previousScale;
        }
    }
    
    /// <summary>
    /// Redoes m_journalsDisplaySorted with our current info.
    /// </summary>
    protected void SortJournalPages()
    {
        m_journalsDisplaySorted = new JournalPageData[m_journalPageData.Length];
        m_journalPageData.CopyTo(m_journalsDisplaySorted, 0);
        // Sorted by JournalPageData.CompareTo: unlocked pages by ascending rank, then locked pages
        // by m_tiebreakOrder.
        Array.Sort(m_journalsDisplaySorted,
            (JournalPageData x, JournalPageData y) => { return x.CompareTo(y); } );
		
        // Index of the last unlocked page after sorting, or -1 when none is unlocked.
        m_maxPage = Array.FindLastIndex(m_journalsDisplaySorted,
            (JournalPageData x) => { return x.Recency >= 0; } );
    }
    
    /// <summary>
    /// Shows/hides/enables/disables the next/previous page buttons as appropriate.
    /// </summary>
    protected void CheckPageButtons()
    {
        m_pageLeftButton.Show = (Page > 0);
        m_pageRightButton.Show = (Page < m_maxPage);
    }
	#endregion
}


#region Helper classes

[System.Serializable]
public class JournalPageData
{
    public string m_name;
    public GameObject m_prefab;
    public StateBool m_var;
    public int m_tiebreakOrder;
    
    /// <summary>
    /// If m_var.Value is false this is -1, otherwise the order this page was first viewed.
    /// </summary>
    public int Recency
    {
        get { return m_recency; }
        set { m_recency = value; }
    }
    protected int m_recency = -1;
    
    public int CompareTo(JournalPageData other)
    {
        if (Recency < 0 && other.Recency < 0) return m_tiebreakOrder.CompareTo(other.m_tiebreakOrder);
        // A locked page sorts after any ranked one; e.g. ranks 3 and -1 put the rank-3 page first.
        if (Recency < 0) return 1;
        if (other.Recency < 0) return -1;
        
        if (Recency != other.Recency) return Recency.CompareTo(other.Recency);
        
        return m_tiebreakOrder.CompareTo(other.m_tiebreakOrder);
    }
}

#endregion
