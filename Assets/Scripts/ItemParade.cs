/*
 * Shows a scene's collected items one after another, waits until all have been picked up and
 * subtitles are done, then sets completion flags and loads the exit node. A single static
 * instance, set in Awake and cleared in OnDisable, backs every static entry point, so they work
 * only while a parade is enabled. Children start inactive and are switched on when the parade
 * starts, from Start outside hidden object scenes and otherwise only through StartItemParade.
 */
using System.Collections;

using UnityEngine;

[System.Serializable]
public class ItemParadePair {
    public InventoryItem  item;
    public SpriteUV       largeSprite;
    public StateBool      m_stateVariable; // If we don't want the state variable to automatically be set to true, this will be null
    public bool           m_takeToScroll;
};

[AddComponentMenu("GUI/Inventory/Item Parade")]
public class ItemParade : MonoBehaviour {
    protected static ItemParade m_instance;
    public StateBool[]    m_setToTrueWhenDone;
    public float          m_spread = 200f;    // How far apart the items should be spread
    public float          m_itemVerticalPosition = -40f;
    public Vector2        m_maxItemSpriteSize;
    public ItemParadePair[] m_items;
    public float          m_exitNodeDelay = 4f;
    public string         m_exitNode;
    public Sprite         m_itemPrefab;
    public GameObject[]   m_children;
    public SubtitledAudio m_subtitle;
    public AudioClip[]    m_appearSFX;
    protected int         m_currentSFX;
    protected int         m_itemsPickedUp      = 0;
    protected float       m_itemsFinishedTime;
    public AudioClip      HOCompleteClip;

    public const float m_initialAutoCollectDelay = 0.6f;
    public const float m_perItemAutoCollectDelay = 0.5f;

    private static string __HOSceneNameToTriggerChartboost = null;

    public static string HOSceneNameToTriggerChartboost
    {
        get { return __HOSceneNameToTriggerChartboost; }
        set
        {
            __HOSceneNameToTriggerChartboost = value;
            if (value != null)
            {
                Debug.Log("Interstitial will appear after HO Scene: " + value);
            }
        }
    }

    /// <summary>
    /// Runs once per assigned scene name, since the name is cleared at the end. When the singleton
    /// checked first has no instance, an interstitial plays unless the scene is the one excluded
    /// name; when it has one, its minigame ad plays instead; either is skipped once the full
    /// version is unlocked.
    /// </summary>
    public static void ShowChartboostInterstitial()
    {
        if (HOSceneNameToTriggerChartboost != null)
        {
            if (!GALDEVEXFuseboxx.Instance && !HOSceneNameToTriggerChartboost.Equals("HO 02 - Stall"))
            {
                Debug.Log("Show interstitial after ho: " + HOSceneNameToTriggerChartboost);
				if (!GALDEVEXPaywall.IsFullVersionUnlocked())
                    GALDEVEXChartboost.ShowInterstitial();
            }
            else if (GALDEVEXFuseboxx.Instance)
            {
                if (!GALDEVEXPaywall.IsFullVersionUnlocked())
                    GALDEVEXFuseboxx.Instance.ShowMinigameAd();
            }
            else
            {
                Debug.Log("Ignore Show interstitial after ho: " + HOSceneNameToTriggerChartboost);
            }

            HOSceneNameToTriggerChartboost = null;
        }
    }

    protected void Awake() {
        m_instance = this;
        for (int i = 0; i < m_children.Length; i++) {
            m_children[i].SetActiveRecursively( false );
        }
    }

    protected void Start() {

        if( !HiddenObjectScene.InHiddenObjectScene() ) {
            StartItemParade();
        }
    }

	/// <summary>
	/// Uses Unity's object-to-bool conversion, so this is false both when no instance was set and
	/// when it was destroyed.
	/// </summary>
	public static bool ItemParadeExists { get { return m_instance; } }

    public static void StartItemParade() {
        if( !m_instance ) {
            Debug.LogError( "Asked for Item Parade when there is none." );
            return;
        }
        for (int i = 0; i < m_instance.m_children.Length; i++) {
            m_instance.m_children[i].SetActiveRecursively( true );
        }
        m_instance.StartCoroutine( m_instance.Appear() );
    }

    protected void OnDisable() {
        m_instance = null;
    }

    protected IEnumerator Appear() {
        if( m_subtitle ) {
            Subtitles.PlaySubtitle( m_subtitle );
        }
        // The completion clip plays only in scenes whose loaded name contains "HO_".
        if (HOCompleteClip != null && Application.loadedLevelName.Contains("HO_"))
            AudioManager.PlaySFX(HOCompleteClip);

        // Items go to the presentation one per frame; the coroutine then waits until the
        // presentation reports it has stopped.
        for( int i = 0; i < m_items.Length; i++ ) {
            ItemPresentation.DisplayHOItem( m_items[i].item, m_items[i].m_stateVariable );
            yield return null;
        }
        while( ItemPresentation.IsRunning() ) {
            yield return null;
        }

        StartCoroutine( LeaveSceneWhenReady() );
    }

    /// <summary>
    /// Needs a live instance. When the count reaches the item total, say the third pickup of three
    /// items, the finish time is recorded and the exit delay starts from it.
    /// </summary>
    public static void PickedUpItem() {
        m_instance.m_itemsPickedUp++;
        if( m_instance.m_itemsPickedUp >= m_instance.m_items.Length ) {
            m_instance.m_itemsFinishedTime = Time.time;
        }
    }

    protected static IEnumerator LeaveSceneWhenReady() {
        // With items finished at 10 s and an exit delay of 4, the scene is left at 14 s or when
        // subtitles stop, whichever is later.
        while (Time.time < m_instance.m_itemsFinishedTime + m_instance.m_exitNodeDelay || Subtitles.IsPlaying ) {
            yield return 0;
        }
        for (int i = 0; i < m_instance.m_setToTrueWhenDone.Length; i++) {
            m_instance.m_setToTrueWhenDone[i].Value = true;
        }

        SceneLoader.LoadSceneThroughBlack( m_instance.m_exitNode );
    }
}
