/*
 * Defines inventory item and tab data assets and the scene components that show them. An item's
 * quantity, seeking count and unlock state come from its lists of boolean and integer state
 * variables, read each time a property is accessed. A tab's info groups items; EvaluateTab marks
 * the tab complete by setting its disablers once every item has enough quantity. The tab component
 * sizes its left, mid and right pieces, its text and its collider from a width called real estate,
 * and animates them with coroutines that stop when a newer setup starts. It also runs a timed
 * shimmer sweep.
 */
using com.rlabrecque.localtext;
using Hydra.HydraCommon.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item data asset whose counts are derived from state variables rather than stored, so they change
/// as soon as those variables change.
/// </summary>
public class InventoryItem : ScriptableObject
{
    public string m_name = string.Empty;
    public string m_description = string.Empty;
    public string m_presentationText = string.Empty;	// Text to appear when clicked.
    public Boolean m_isHOItem = false;
    public Boolean m_isCreated = false;
	
    public SpriteUV m_icon = null;		// full color icon
    public SpriteUV m_greyScaleIcon = null;	// used for objectives in a hidden object 
    public SpriteUV m_largeIcon = null;	
    public SpriteSequence m_iconAnimation = null;
    public float m_secondsPerFrame = 0f;
    public bool m_loop = false;
    public Vector3 m_animTargetEntry = Vector3.zero;
    public bool m_overwriteAnimTargetEntry = false;

    public StateBool[] m_enablers = new StateBool[0];
    public StateBool[] m_disablers = new StateBool[0];
    public StateBool[] m_seekers = new StateBool[0];
    /// <summary>
    /// Every entry must be true for Unlocked to be true.
    /// </summary>
    public StateBool[] m_availables = new StateBool[0];

    public StateInt[] m_intEnablers = new StateInt[0];
    public StateInt[] m_intDisablers = new StateInt[0];
    public StateInt[] m_intSeekers = new StateInt[0];

    /// <summary>
    /// May hold several scene names separated by commas.
    /// </summary>
    public string m_availableInScene = string.Empty; // The name of the scene this inventory item is available in

    public AudioClip m_grabSound = null;     // Sounds to play when item is grabbed
    public AudioClip m_grabSound2 = null;     // Sounds to play when item is grabbed
    public AudioClip m_grabSound3 = null;     // Sounds to play when item is grabbed
    public AudioClip m_recieveSound = null;     // Sounds to play when item is received
	
    /// <summary>
    /// An empty m_availables array makes this true.
    /// </summary>
    public bool Unlocked
    {
        get
        {
            foreach (var avVar in m_availables)
            {
                if (avVar.Value == false)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Matching is exact and case-sensitive and the split parts are not trimmed, so with "Hall,
    /// Attic" the call AvailableInScene("Attic") returns false because the stored part is " Attic".
    /// </summary>
    public bool AvailableInScene(string loadedscene)
    {
        if (m_availableInScene.Contains(","))
        {
            string[] allScenes = m_availableInScene.Split(new char[] { ',' });

            foreach (string scene in allScenes)
            {
                if (scene == loadedscene)
                {
                    return true;
                }
            }
        }
        else if (m_availableInScene == loadedscene) return true;

        return false;
    }

    /// <summary>
    /// Each true bool enabler adds 1 and each int enabler adds its value; disablers subtract the
    /// same way. For example, two true enablers, an int enabler of 3 and one true disabler give 2 +
    /// 3 - 1 = 4.
    /// </summary>
    public int Quantity
    {
        get
        {
            int quantity = 0;
            for (int iEn = 0; iEn < m_enablers.Length; iEn++)
            {
                if (m_enablers[iEn].Value)
                {
                    quantity++;
                }
            }
            for (int iInt = 0; iInt < m_intEnablers.Length; iInt++)
            {
                quantity += m_intEnablers[iInt].Value;
            }
            for (int iDis = 0; iDis < m_disablers.Length; iDis++)
            {
                if (m_disablers[iDis].Value)
                {
                    quantity--;
                }
            }
            for (int iInt = 0; iInt < m_intDisablers.Length; iInt++)
            {
                quantity -= m_intDisablers[iInt].Value;
            }

            // A negative total is logged and reported as 0, so callers never see a quantity below
            // zero.
            if (quantity < 0)
            {
                Debug.LogWarning("According to en/dis-ablers for InventoryItem " + m_name + ", player should have " + quantity + " of them.");
                return 0;
            }

            return quantity;
        }
    }

    /// <summary>
    /// Built like Quantity but from the seekers, with the same disablers subtracted. A negative
    /// result is clamped to 0 without a warning.
    /// </summary>
    public int Seeking
    {
        get
        {
            int seeking = 0;
            for (int i = 0; i < m_seekers.Length; i++)
            {
                if (m_seekers[i].Value)
                {
                    seeking++;
                }
            }
            for (int iInt = 0; iInt < m_intSeekers.Length; iInt++)
            {
                seeking += m_intSeekers[iInt].Value;
            }
            for (int iDis = 0; iDis < m_disablers.Length; iDis++)
            {
                if (m_disablers[iDis].Value)
                {
                    seeking--;
                }
            }
            for (int iInt = 0; iInt < m_intDisablers.Length; iInt++)
            {
                seeking -= m_intDisablers[iInt].Value;
            }

            if (seeking < 0)
                return 0;

            return seeking;
        }
    }

    /// <summary>
    /// Counts how many times stateVar appears in the two enabler arrays, comparing with ==.
    /// Disablers and seekers are not counted, so a variable that only removes items gives 0.
    /// </summary>
    public int VarQuantityEffect(StateVariable stateVar)
    {
        var toReturn = 0;
        foreach (var state in m_enablers)
        {
            if (state == stateVar)
                toReturn++;
        }
        foreach (var state in m_intEnablers)
        {
            if (state == stateVar)
                toReturn++;
        }

        return toReturn;
    }
}

// Inherits from GameGUIItem for its other properties not to do with gui
[AddComponentMenu("GUI/Inventory/Inventory Item Collection Button")] public class InventoryItemCollectionButton : GameGUIItem
{
    public int m_slotNumber = 0;
    public int SlotNumber { get { return m_slotNumber; } }

    /// <summary>
    /// Forwards the click only while the GUI manager reports itself interactive, so clicks during
    /// non-interactive periods are dropped.
    /// </summary>
    public void OnInputDown()
    {
        if (GameGUIManager.Interactive)
            InventoryItemTabManager.MouseDownOnSlot(m_slotNumber);
    }

    /// <summary>
    /// Empty override, so the GameGUIItem per-frame Update does not run for this button.
    /// </summary>
    protected override void Update()
    {
    }
}
/// <summary>
/// Switches between an available glow animation and a locked glow animation, with at most one of
/// the two shown at a time.
/// </summary>
public class InventoryItemGlow : MonoBehaviour
{
    [SerializeField]
    private SpriteUV m_availableGlowSprite = null;
    [SerializeField]
    private SpriteUV m_lockedGlowSprite = null;
    [SerializeField]
    private GameObject m_availableParticle = null;
    [SerializeField]
    private GameObject m_lockedParticle = null;

    public SpriteAnimation m_availableSpriteAnimation = null;
    public SpriteAnimation m_lockedSpriteAnimation = null;

    private GameObject m_particle = null;
    private InventoryItemGlowType m_currentType = InventoryItemGlowType.None;

    /// <summary>
    /// Both animations start hidden and stopped. Because m_currentType starts as None, a first
    /// SetGlowType(None) returns early and relies on this state.
    /// </summary>
    public void Awake()
    {
        m_availableSpriteAnimation.renderer.enabled = false;
        m_availableSpriteAnimation.Stop();
        m_lockedSpriteAnimation.renderer.enabled = false;
        m_lockedSpriteAnimation.Stop();
    }

    public void SetGlowType(InventoryItemGlowType type)
    {
        // Repeated calls with the same type return here, so a playing animation is not restarted
        // from its first frame.
        if(type == m_currentType)
        {
            return; //Just ignore it, we're already on the right one
        }

        m_currentType = type;
        Sprite glowSprite = base.gameObject.GetComponent<Sprite>();

        // Both animations are hidden and stopped before the switch, so moving from Available to
        // Locked never leaves both visible.
        m_availableSpriteAnimation.renderer.enabled = false;
        m_availableSpriteAnimation.Stop();
        m_lockedSpriteAnimation.renderer.enabled = false;
        m_lockedSpriteAnimation.Stop();

        switch (m_currentType)
        {
            case InventoryItemGlowType.Available:
                {
                    m_availableSpriteAnimation.renderer.enabled = true;
                    m_availableSpriteAnimation.Play();
                    break;   
                }
            case InventoryItemGlowType.Locked:
                {
                    m_lockedSpriteAnimation.renderer.enabled = true;
                    m_lockedSpriteAnimation.Play();
                    break;  
                }
            default:
                {
                    m_availableSpriteAnimation.renderer.enabled = false;
                    m_availableSpriteAnimation.Stop();
                    m_lockedSpriteAnimation.renderer.enabled = false;
                    m_lockedSpriteAnimation.Stop(); 
                    break;
                }
        }
    }

    /// <summary>
    /// Stops new emission and then waits one frame at a time until the emitted particles have died
    /// out, then destroys the emitter's GameObject, so live particles fade naturally instead of
    /// vanishing.
    /// </summary>
    public IEnumerator _ParticleLife(ParticleEmitter pe)
    {
        pe.emit = false;
        while(pe != null && pe.particleCount > 0)
        {
            yield return null;
        }

        GameObject.Destroy(pe.gameObject);
    }
}
public class InventoryItemList : ScriptableObject
{
    /// <summary>
    /// Asset holding a list of items.
    /// </summary>
    public InventoryItem[] m_inventoryItems = new InventoryItem[0];
}

/// <summary>
/// A tab drawn from three pieces in each of three sets: active, inactive and hover. Its width grows
/// with the length of its name.
/// </summary>
public class InventoryItemTab : MonoBehaviour
{
    [SerializeField]
    private GameObject m_left = null;
    [SerializeField]
    private GameObject m_mid = null;
    [SerializeField]
    private GameObject m_right = null;
    
    [SerializeField]
    private GameObject m_inactiveLeft = null;
    [SerializeField]
    private GameObject m_inactiveMid = null;
    [SerializeField]
    private GameObject m_inactiveRight = null;

    [SerializeField]
    private GameObject m_hoverLeft = null;
    [SerializeField]
    private GameObject m_hoverMid = null;
    [SerializeField]
    private GameObject m_hoverRight = null;
    
    [SerializeField]
    protected Renderer[] m_renderer = null;
    [SerializeField]
    public PixelCorrectSpriteText m_tabTextMesh = null;
    [SerializeField]
    private GameObject m_shimmer = null;

    [SerializeField]
    protected float m_heatSpeed = 4f;
    [SerializeField]
    protected float m_coolSpeed = 2f;
    [SerializeField]
    protected Color m_overrideColour = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Extra distance placed beyond the real estate before the left and right end pieces.
    /// </summary>
    private const int LEFT_OFFSET = 10;
    private const int RIGHT_OFFSET = 10;

    private bool m_bShimmer = false;
    private bool m_bShimmering = false;

    private int m_padding = 0;
    
    /// <summary>
    /// Added to the width from the name; set by SetAdditionalRealEstate.
    /// </summary>
    private int m_additionalRealEstate = 0;

    protected InventoryItemTabInfo m_tabInfo = null;
    /// <summary>
    /// Incremented by each setup. Running animation coroutines compare their id with it and exit
    /// when a newer setup has started, so two setups never fight over the same transforms.
    /// </summary>
    protected int m_currentCoroutineID = 0;

    public float m_shimmerOffset = 20;
    public float m_fadeInTime = 0.25f;
    public float m_fadeOutTime = 0.25f;
    public float m_shimmerLength = 3f;

    public bool Shimmer { get { return m_bShimmer; } set { m_bShimmer = value; } }
    /// <summary>
    /// The setter also sets the label to the localized text for m_name, or to an empty string when
    /// the info is null.
    /// </summary>
    public InventoryItemTabInfo TabInfo { get { return m_tabInfo; } set { m_tabInfo = value; m_tabTextMesh.Text = m_tabInfo != null ? LocalText.Get(m_tabInfo.m_name) : string.Empty; } }

    /// <summary>
    /// Reads the tab's id from its state variable on each call, so it follows that variable and
    /// needs TabInfo to be set.
    /// </summary>
    public int GetId()
    {
        return TabInfo.m_tabIdStateVar.Value;
    }

    public enum TEXT_ALIGN { NONE, LEFT, RIGHT };

    public void InitItemTab(InventoryItemTabInfo tabInfo)
    {
        TabInfo = tabInfo;
    }

    protected int GetNewCoroutineID()
    {
        return ++m_currentCoroutineID;
    }

    protected int CurrentCoroutineID { get { return m_currentCoroutineID; } }

    /// <summary>
    /// Shows the active or inactive set at once, and then animates the layout over later frames.
    /// </summary>
    public void SetupItemTab(int xPos, int zPos, bool active = false, TEXT_ALIGN align = TEXT_ALIGN.NONE)
    {
        SetActive(active);
        StartCoroutine(_SetupItemTabCoroutine(xPos, zPos, align));
    }

    private IEnumerator _SetupItemTabCoroutine(int xPos, int zPos, TEXT_ALIGN align = TEXT_ALIGN.NONE)
    {
        // Taken before the one-frame wait, so a setup call made during that frame gets a higher id
        // and the animations started below stop on their first step.
        int id = GetNewCoroutineID();
        
        // Waits one frame before measuring, so the real estate and the text mesh bounds below are
        // read one frame after the call.
        yield return 1;

        // With a 6-character name and no extra width or padding this is 6 * 10 / 2 = 30, so the
        // left pieces go to x = -40, the right pieces to x = 40 and the mid pieces are scaled to
        // 30 in x.
        int realEstate = GetRealEstate() + m_padding;

        StartCoroutine(_LocalPosition(id, m_left, new Vector3(-(realEstate + LEFT_OFFSET), 0f, 0f)));
        StartCoroutine(_LocalPosition(id, m_inactiveLeft, new Vector3(-(realEstate + LEFT_OFFSET), 0f, 0f)));
        // Hover pieces are moved with their current z kept, so their depth stays the same while x
        // changes.
        StartCoroutine(_LocalPosition(id, m_hoverLeft, new Vector3(-(realEstate + LEFT_OFFSET), 0f, 0f), true, m_hoverLeft.transform.localPosition.z));

        StartCoroutine(_LocalScale(id, m_mid, new Vector3(realEstate, 1f, 1f)));
        StartCoroutine(_LocalScale(id, m_inactiveMid, new Vector3(realEstate, 1f, 1f)));
        StartCoroutine(_LocalScale(id, m_hoverMid, new Vector3(realEstate, 1f, 1f)));

        StartCoroutine(_LocalPosition(id, m_right, new Vector3((realEstate + RIGHT_OFFSET), 0f, 0f)));
        StartCoroutine(_LocalPosition(id, m_inactiveRight, new Vector3((realEstate + RIGHT_OFFSET), 0f, 0f)));
        StartCoroutine(_LocalPosition(id, m_hoverRight, new Vector3((realEstate + RIGHT_OFFSET), 0f, 0f), true, m_hoverRight.transform.localPosition.z));

        // Moves the whole tab to xPos and sets its z to zPos.
        StartCoroutine(_LocalPosition(id, base.gameObject, new Vector3(xPos, 0f, 0f), true, zPos));

        Mesh mesh = null; 
        mesh = m_tabTextMesh.GetComponent<MeshFilter>().mesh;

        float boundOffset = 0;

        // Half the mesh width, used below to pull the text in from the tab edge.
        if (mesh != null)
        {
            Bounds bound = mesh.bounds;
            boundOffset = bound.size.x / 2.0f;
        }

        int textOffset = 0;

        switch (align)
        {
            case TEXT_ALIGN.NONE:
                {               
                    break;
                }
            case TEXT_ALIGN.LEFT:
                {
                    // For example, realEstate 30 and a text mesh 20 wide give boundOffset 10 and
                    // textOffset -20, while RIGHT gives +20 and NONE leaves 0.
                    textOffset = -(realEstate - (int)(boundOffset));
                    break;
                }
            case TEXT_ALIGN.RIGHT:
                {
                    textOffset = (realEstate - (int)(boundOffset));
                    break;
                }
        }

        StartCoroutine(_LocalPosition(id, m_tabTextMesh.gameObject, new Vector3(textOffset, m_tabTextMesh.transform.localPosition.y, 0f), true, m_tabTextMesh.transform.localPosition.z));
        // The collider becomes twice the real estate wide and 40 high.
        StartCoroutine(_Size(id, (BoxCollider)base.gameObject.collider, new Vector3(realEstate * 2, 40, 0f)));
    }

    /// <summary>
    /// Moves at about 500 units per second with smoothstep easing, so a 250 unit move lasts 0.5
    /// seconds. A zero distance gives zero duration and sets the end position at once.
    /// </summary>
    private IEnumerator _LocalPosition(int id, GameObject o, Vector3 end, bool doZ = false, float zPos = 0)
    {
        Vector3 start = o.transform.localPosition;
        float distance = (start - end).magnitude;
        float duration = distance / 500f;
        float f = 0f;
        while (f < duration)
        {
            // A newer setup has taken over, so this animation stops where it is and the newer one
            // starts from that point.
            if (id != CurrentCoroutineID)
            {
                yield break;
            }

            float u = f / duration;
            o.transform.localPosition = Vector3.Lerp(start, end, Mathf.SmoothStep(0f, 1f, u));

            // z is forced to zPos on every step and at the end, so the lerp never changes depth.
            if (doZ)
            {
                o.transform.localPosition = new Vector3(o.transform.localPosition.x, o.transform.localPosition.y, zPos);            
            }

            yield return 1;
            f += Time.deltaTime;
        }
        // Sets the exact target after the loop, because the eased steps stop short of u = 1.
        o.transform.localPosition = end;

        if (doZ)
        {
            o.transform.localPosition = new Vector3(o.transform.localPosition.x, o.transform.localPosition.y, zPos);
        }
    }

    /// <summary>
    /// Same timing and cancel rule as _LocalPosition, applied to local scale.
    /// </summary>
    private IEnumerator _LocalScale(int id, GameObject o, Vector3 end)
    {
        Vector3 start = o.transform.localScale;
        float distance = (start - end).magnitude;
        float duration = distance / 500f;
        float f = 0f;
        while (f < duration)
        {
            if (id != CurrentCoroutineID)
            {
                yield break;
            }

            float u = f / duration;
            o.transform.localScale = Vector3.Lerp(start, end, Mathf.SmoothStep(0f, 1f, u));
            yield return 1;
            f += Time.deltaTime;
        }
        o.transform.localScale = end;
    }

    /// <summary>
    /// Same timing and cancel rule, applied to the box collider size.
    /// </summary>
    private IEnumerator _Size(int id, BoxCollider c, Vector3 end)
    {
        Vector3 start = c.size;
        float distance = (start - end).magnitude;
        float duration = distance / 500f;
        float f = 0f;
        while (f < duration)
        {
            if (id != CurrentCoroutineID)
            {
                yield break;
            }

            float u = f / duration;
            c.size = Vector3.Lerp(start, end, Mathf.SmoothStep(0f, 1f, u));
            yield return 1;
            f += Time.deltaTime;
        }
        c.size = end;
    }

    /// <summary>
    /// All listed renderers and the shimmer start hidden.
    /// </summary>
    private void Awake()
    {
        for (int i = 0; i < m_renderer.Length; i++)
        {
            m_renderer[i].enabled = false;
        }
        m_shimmer.renderer.enabled = false;
    }

    private void Update()
    {
        // m_bShimmering is true for a whole shimmer cycle, so only one _Shimmer runs at a time.
        // Turning Shimmer off hides the sprite, but a running cycle goes on to its end.
        if(Shimmer && !m_bShimmering)
        {
            StartCoroutine(_Shimmer());
        }
        else if(!Shimmer && m_shimmer.renderer.enabled)
        {
            m_shimmer.renderer.enabled = false;
        }
    }

    public void OnInputDown()
    {
        InventoryItemTabManager.SetSelectedItemTab(this);
    }

    public int GetRealEstate()
    {
        return GetRequiredRealEstate() + m_additionalRealEstate;
    }

    public int GetRequiredRealEstate()
    {
        // Half of ten units for each character of m_name, the localization key and not the shown
        // text. A null tab info gives 100 / 2 = 50.
        return ((m_tabInfo != null ? m_tabInfo.m_name.Length * 10 : 100) / 2);
    }

    public void SetAdditionalRealEstate(int add)
    {
        m_additionalRealEstate = add;
    }

    public int GetAdditionalRealEstate()
    {
        return m_additionalRealEstate;
    }

    public void SetPadding(int padding)
    {
        m_padding = padding;
    }

    public int GetPadding()
    {
        return m_padding;
    }

    /// <summary>
    /// One cycle: wait a random 5 to 15 seconds, set up and show the sprite, slide it while fading
    /// in, fade it out, then wait 3 seconds before another cycle can start.
    /// </summary>
    private IEnumerator _Shimmer()
    {
        m_bShimmering = true;

        yield return new WaitForSeconds(UnityEngine.Random.Range(5f, 15f));

        m_shimmer.renderer.enabled = true;
        m_shimmer.GetComponent<Sprite>().Sync();
        // Starts m_shimmerOffset inside the left edge. With real estate 30, padding 0 and offset
        // 20 this is x = -10, and endX is 50.
        m_shimmer.transform.localPosition = new Vector3(-(GetRealEstate() + m_padding - m_shimmerOffset), m_shimmer.transform.localPosition.y, m_shimmer.transform.localPosition.z);
        float endX = (GetRealEstate() + m_padding + m_shimmerOffset);

        // Not yielded, so the fade-in runs at the same time as the slide.
        StartCoroutine(_ShowShimmer());

        yield return StartCoroutine(_SlideShimmer(endX));
        yield return StartCoroutine(_HideShimmer());

        yield return new WaitForSeconds(3.0f);

        m_bShimmering = false;
    }

    /// <summary>
    /// Fades alpha from 0 to 0.5 over m_fadeInTime. The loop also continues while Shimmer is false,
    /// holding the last alpha until Shimmer is set again.
    /// </summary>
    private IEnumerator _ShowShimmer()
    {
        float startTime = Time.time;
        float t = 0f;

        while(t < 1f || !Shimmer )
        {
            t = (Time.time - startTime) / m_fadeInTime;
            if(t > 1f)
            {
                t = 1f;
            }

            m_shimmer.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, t * 0.5f);

            yield return 0;
        }
    }

    /// <summary>
    /// Fades alpha from 0.5 to 0 over m_fadeOutTime and, like the fade-in, keeps looping while
    /// Shimmer is false.
    /// </summary>
    private IEnumerator _HideShimmer()
    {
        float startTime = Time.time;
        float t = 0f;

        while (t < 1f || !Shimmer)
        {
            t = (Time.time - startTime) / m_fadeOutTime;
            if (t > 1f)
            {
                t = 1f;
            }

            m_shimmer.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f - (t * 0.5f));

            yield return 0;
        }
    }

    /// <summary>
    /// Adds endX times t to the starting x, so endX is a distance. With the numbers above the
    /// sprite moves from -10 to -10 + 50 = 40 over m_shimmerLength seconds.
    /// </summary>
    private IEnumerator _SlideShimmer(float endX)
    {
        float originalX = m_shimmer.transform.localPosition.x;
        float startTime = Time.time;
        float t = 0f;

        while (t < 1f)
        {
            t = (Time.time - startTime) / m_shimmerLength;
            if (t > 1f)
            {
                t = 1f;
            }

            m_shimmer.transform.localPosition = new Vector3(originalX + (endX * t), m_shimmer.transform.localPosition.y, m_shimmer.transform.localPosition.z);

            yield return 0;
        }
    }

    /// <summary>
    /// Swaps the active and inactive piece sets. Hover pieces are not changed here.
    /// </summary>
    public void SetActive(bool active)
    {
        if (active)
        {
            m_left.renderer.enabled = true;
            m_mid.renderer.enabled = true;
            m_right.renderer.enabled = true;

            m_inactiveLeft.renderer.enabled = false;
            m_inactiveMid.renderer.enabled = false;
            m_inactiveRight.renderer.enabled = false;
        }
        else
        {
            m_left.renderer.enabled = false;
            m_mid.renderer.enabled = false;
            m_right.renderer.enabled = false;

            m_inactiveLeft.renderer.enabled = true;
            m_inactiveMid.renderer.enabled = true;
            m_inactiveRight.renderer.enabled = true;
        }
    }
}

/// <summary>
/// Tab data asset. Its enablers decide whether it appears, and its disablers mark it complete.
/// </summary>
public class InventoryItemTabInfo : ScriptableObject
{
    public string m_name = string.Empty;
    public string m_description = string.Empty;
    public string m_presentationText = string.Empty;	// Text to appear when clicked.
    public StateInt m_tabIdStateVar = null;             // Tab Id
    public InventoryItem m_createdItem = null;          // The item to make created when the tab is completed
    public StateBool m_createdItemStateVar = null;      // State variable to use to determine whether the item has been created or not

    public InventoryItem[] m_ItemCollection = new InventoryItem[0];

    public StateBool[] m_enablers = new StateBool[0];   // Used to determine if this tab item will appear in the current context
    public StateBool[] m_disablers = new StateBool[0];  // Used to determine if this tab item will be disabled in the current context

    public AudioClip m_grabSound = null;     // Sounds to play when tab is grabbed
    public AudioClip m_recieveSound = null;     // Sounds to play when a tab is received

    /// <summary>
    /// Does nothing unless the created-item state variable is true. An item with a seeking count
    /// needs a quantity of at least that count, and any other item needs a quantity of at least 1.
    /// An empty collection counts as met.
    /// </summary>
    public void EvaluateTab()
    {
        if (m_createdItemStateVar.Value)
        {
            bool unlocked = true;

            foreach (var item in m_ItemCollection)
            {
                if (item.Seeking > 0)
                {
                    if (item.Quantity < item.Seeking)
                    {
                        unlocked = false;
                        break;
                    }
                }
                else if (item.Quantity == 0)
                {
                    unlocked = false;
                    break;
                }
            }

            if (unlocked)
            {
                //Disable
                for (int iDis = 0; iDis < m_disablers.Length; iDis++)
                {
                    // Setting every disabler makes IsComplete return true and lowers this tab's
                    // Quantity.
                    m_disablers[iDis].Value = true;
                }
            }
        }
    }

    /// <summary>
    /// Counts true enablers minus true disablers. Unlike the item version it has no integer
    /// variables, and a negative result is logged and reported as 0.
    /// </summary>
    public int Quantity
    {
        get
        {
            int quantity = 0;
            for (int iEn = 0; iEn < m_enablers.Length; iEn++)
            {
                if (m_enablers[iEn].Value)
                {
                    quantity++;
                }
            }
            for (int iDis = 0; iDis < m_disablers.Length; iDis++)
            {
                if (m_disablers[iDis].Value)
                {
                    quantity--;
                }
            }

            if (quantity < 0)
            {
                Debug.LogWarning("According to en/dis-ablers for InventoryItem " + m_name + ", player should have " + quantity + " of them.");
                return 0;
            }

            return quantity;
        }
    }

    /// <summary>
    /// Counts how many times stateVar appears among the enablers only.
    /// </summary>
    public int VarQuantityEffect(StateVariable stateVar)
    {
        var toReturn = 0;
        foreach (var state in m_enablers)
        {
            if (state == stateVar)
                toReturn++;
        }

        return toReturn;
    }

    public InventoryItem GetCreatedItem()
    {
        return m_createdItem;
    }

    public InventoryItem[] GetItemCollection()
    {
        return m_ItemCollection;
    }

    public StateBool GetCreateItemStateVar()
    {
        return m_createdItemStateVar;
    }

    /// <summary>
    /// True once any enabler is true. An empty array gives false.
    /// </summary>
    public bool IsActive()
    {
        for (int i = 0; i < m_enablers.Length; i++)
        {
            if(m_enablers[i].Value)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// True once any disabler is true, which EvaluateTab brings about.
    /// </summary>
    public bool IsComplete()
    {
        for(int i = 0; i < m_disablers.Length; i++)
        {
            if(m_disablers[i].Value)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Compares by name only. It overloads Equals instead of overriding it, so collections and
    /// calls typed as object still use the base equality.
    /// </summary>
    public bool Equals(InventoryItemTabInfo tabinfo)
    {
        return (m_name.Equals(tabinfo.m_name));
    }
}
public class InventoryItemTabList : ScriptableObject
{
    /// <summary>
    /// Asset holding a list of tab infos.
    /// </summary>
    public InventoryItemTabInfo[] m_inventoryItemTabs = new InventoryItemTabInfo[0];
}
