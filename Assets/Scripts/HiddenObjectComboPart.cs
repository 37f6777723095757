/*
 * Makes a sprite part of a hidden-object combo puzzle whose look and clickability follow game
 * state flags. Once started and enabled, each part subscribes to every flag its states require. On
 * each change it applies the last state whose requirements all hold, setting that state's sprite
 * UV and the ignore or default layer. Input goes to the parent puzzle: a liftable part is used on
 * press and any part is used on release while the puzzle holds something. Otherwise a release
 * drops whichever part m_heldPart names back to its rest position.
 */
using System;

public class HiddenObjectComboPart : UnityEngine.MonoBehaviour, IStateListener
{
    /// <summary>
    /// Static, so one held part is shared by all instances; it is cleared when that part drops and
    /// whenever any part is destroyed.
    /// </summary>
    public static HiddenObjectComboPart m_heldPart = null;

    public HiddenObjectComboPuzzle ParentPuzzle { get; set; }

    public HiddenObjectComboPartState[] m_states;
    public bool m_canLift;

    public UnityEngine.Vector2 m_dragOffset;
    public UnityEngine.Vector2 m_touchscreenDragOffset; // If it's nonzero, this overrides m_dragOffset on touch screen platforms only.

    public SubtitledAudio m_subtitleOnClick;

    protected UnityEngine.Vector3 m_restPosition;
    private bool m_started = false;

    public void OnStateChange()
    {
        // Scanning from the end gives later states priority: with states [closed, open] both met,
        // open is shown; if none match, the appearance and layer stay as they were.
        for(int i = m_states.Length - 1; i >= 0 ; --i)
        {
            if(m_states[i].RequirementsMet())
            {
                // A crossfade time of zero or less swaps the UV at once instead of fading.
                if (Appearance.CrossfadeTime <= 0)
                {
                    this.GetComponent<Sprite>().SetSpriteUV(m_states[i].m_appearance);
                }
                else
                {
                    this.GetComponent<Sprite>().FadeToSpriteUV(m_states[i].m_appearance, Appearance.CrossfadeTime);
                }

                if (m_states[i].m_disabled)
                {
                    Layer.SetLayerRecursive(this.gameObject, Layer.GetIgnore(this.gameObject));
                }
                else
                {
                    Layer.SetLayerRecursive(this.gameObject, Layer.GetDefault(this.gameObject));
                }

                break;
            }
        }

        // A part with no states always sits on the default layer and stays clickable.
        if(m_states.Length == 0)
        {
            Layer.SetLayerRecursive(this.gameObject, Layer.GetDefault(this.gameObject));
        }
    }

    public void Drop()
    {
        this.transform.localPosition = m_restPosition;
        ParentPuzzle.PartDropped();

        OnStateChange();

        if (this == m_heldPart)
        {
            m_heldPart = null;
        }
    }

	protected void Start()
    {
        // The rest position is captured once, so Drop always returns the part to where it started.
        m_restPosition = this.transform.localPosition;
        m_started = true;
        // OnEnable runs before Start on the first enable and returns early, so Start calls it to
        // make the first subscriptions and apply the initial appearance.
        OnEnable();
	}

    protected void OnEnable()
    {
        if (!m_started)
        {
            return;
        }
        foreach (HiddenObjectComboPartState state in m_states)
        {
            foreach (StateBool sb in state.m_requirements)
            {
                StateManager.Subscribe(sb, this);
            }
        }
        OnStateChange();
    }

    void OnDestroy()
    {
        m_heldPart = null;
    }

    /// <summary>
    /// Subscriptions are made in OnEnable once Start has run, so again after a re-enable, and
    /// removed here.
    /// </summary>
    protected void OnDisable()
    {
        foreach (HiddenObjectComboPartState state in m_states)
        {
            foreach (StateBool sb in state.m_requirements)
            {
                StateManager.Unsubscribe(sb, this);
            }
        }
    }

    protected void OnInputDown ()
    {
        if (m_canLift)
        {
            ParentPuzzle.OnUse(this);
        }
        else if (m_subtitleOnClick && !ParentPuzzle.Held) // It's already held if we're clicking on it as we drop so that doesn't trigger to not be annoying.
        {
            Subtitles.PlaySubtitle(m_subtitleOnClick);
        }
    }

    protected void OnInputUp()
    {
        if (ParentPuzzle.Held)
        {
            ParentPuzzle.OnUse(this);
        }
        else if (m_heldPart)
        {
            m_heldPart.Drop();
        }
    }
}

[System.Serializable]
public class HiddenObjectComboPartState
{
    public string m_stateName;
    public StateBool[] m_requirements;
    public bool m_disabled;
    public SpriteUV m_appearance;

    public bool RequirementsMet()
    {
        // TrueForAll is true for an empty array, so a state with no requirements always matches.
        return Array.TrueForAll<StateBool>(m_requirements, delegate (StateBool sb) { return sb.Value; });
    }
}
