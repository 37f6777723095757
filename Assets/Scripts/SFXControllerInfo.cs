/*
 * A serializable per-state audio entry. It holds three parallel lists, clips, delays and loop
 * flags, whose shared length is managed through TotalClips.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SFXControllerInfo : IMetaStateLinked 
{
    public int msiID;
    public int m_totalClips;
    public List<AudioClip>  m_clips        = new List<AudioClip>();
    public List<float>      m_delay        = new List<float>();
    public List<bool>       m_loop         = new List<bool>();
    
    // IMetaStateLinked implementation    
    public int StateID { get { return msiID; } set { msiID = value; } }

    /// <summary>
    /// Resizes all three lists together so that index i always refers to the same clip. A negative
    /// value is clamped to 0. Shrinking from 3 to 1 removes 2 entries at index 1 from each list.
    /// Growing pads each list to the new count with null, 0 and false. Shrinking expects each list
    /// to hold at least the old count.
    /// </summary>
    public int TotalClips
    {
        get { return m_totalClips; }
        set
        {
            if (value < 0)
            {
                value = 0;
            }
            if (value < m_totalClips)
            {
                m_clips.RemoveRange(value, m_totalClips - value);
                m_delay.RemoveRange(value, m_totalClips - value);
                m_loop.RemoveRange(value, m_totalClips - value);

            }
            else if (value > m_totalClips)
            {
                while (m_clips.Count < value)
                {
                    m_clips.Add(null);
                }
                while (m_delay.Count < value)
                {
                    m_delay.Add(0.0f);
                }
                while (m_loop.Count < value)
                {
                    m_loop.Add(false);
                }
            }
            m_totalClips = value;
        }
    }
}
