using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// What a SpriteSequenceController plays in one meta state: a row of slots, played in order, each
/// a sprite sequence with its SpriteAnimation settings. The lists are parallel and indexed by
/// slot; the last slot is the state's resting pose. A null sequence in a slot shows no sequence.
/// </summary>
[Serializable]
public class SpriteSequenceControllerInfo : IMetaStateLinked
{
    public int msiID;
    public int m_totalSpriteSequences;
    public List<SpriteSequence> m_spriteSequences  = new List<SpriteSequence>();
    public List<float>          m_secondsPerFrame  = new List<float>();
    public List<float>          m_fadingFactor     = new List<float>();
    public List<Animation>      m_syncAnim         = new List<Animation>();
    public List<AnimationClip>  m_syncClip         = new List<AnimationClip>();
    public List<bool>           m_loop             = new List<bool>();
    public List<bool>           m_useOffsets       = new List<bool>();
    /// <summary>
    /// A slot with this set holds the next state change until SpriteSequenceController.AllowTransition.
    /// </summary>
    public List<bool>           m_delayTransition  = new List<bool>();
    /// <summary>
    /// A slot with this set moves the object to m_fixedPosition (local) when it starts.
    /// </summary>
    public List<bool>           m_fixPosition      = new List<bool>();
    public List<Vector3>        m_fixedPosition    = new List<Vector3>();

    // IMetaStateLinked implementation
    public int StateID { get { return msiID; } set { msiID = value; } }

    /// <summary>
    /// Setting the count resizes every list together and clamps negatives to 0. Shrinking drops
    /// the last slots; growing adds empty slots with SpriteAnimation's defaults (0.5 s per frame,
    /// fading factor 0.5, no sync, no loop, no offsets, no delay, no fixed position).
    /// </summary>
    public int TotalSpriteSequences
    {
        get { return m_totalSpriteSequences; }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            Resize(m_spriteSequences, value, null);
            Resize(m_secondsPerFrame, value, 0.5f);
            Resize(m_fadingFactor, value, 0.5f);
            Resize(m_syncAnim, value, null);
            Resize(m_syncClip, value, null);
            Resize(m_loop, value, false);
            Resize(m_useOffsets, value, false);
            Resize(m_delayTransition, value, false);
            Resize(m_fixPosition, value, false);
            Resize(m_fixedPosition, value, Vector3.zero);
            m_totalSpriteSequences = value;
        }
    }

    private static void Resize<T>(List<T> list, int count, T padding)
    {
        if (list.Count > count)
        {
            list.RemoveRange(count, list.Count - count);
        }
        while (list.Count < count)
        {
            list.Add(padding);
        }
    }
}
