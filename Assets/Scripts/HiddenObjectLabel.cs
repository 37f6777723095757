/*
 * Drives one entry in the list of objects to find. Add groups hidden objects under a localization
 * key and counts them, Remove counts one as found, and UpdateName writes the localized text with a
 * count and picks a material. All labels share three static materials, created lazily from the
 * renderer of whichever label first asks, so the faded, locked and normal looks match across
 * labels.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(SpriteText))]
[AddComponentMenu("Activity/Hidden Object Scene/Label")]
public class HiddenObjectLabel : MonoBehaviour
{
    protected static Material   m_normalMaterial;
    protected static Material   m_fadedFontMaterial;
    protected static Material   m_lockedFontMaterial;

    protected string m_name = string.Empty;

    protected int m_currentCount;
    protected int m_totalCount;

    protected List<HiddenObject> m_hiddenObjects = new List<HiddenObject>();
    
    protected Material FadedFontMaterial
    {
        get
        {
            if (!m_fadedFontMaterial)
            {
                m_fadedFontMaterial = new Material(renderer.material);
                Color c = m_fadedFontMaterial.color;
                // Halves the base alpha, e.g. 1.0 becomes 0.5.
                c.a *= 0.5f;
                m_fadedFontMaterial.color = c;
            }
            return m_fadedFontMaterial;
        }
    }
    
    protected Material LockedFontMaterial
    {
        get
        {
            if (!m_lockedFontMaterial)
            {
                m_lockedFontMaterial = new Material(renderer.material);
                Color c = new Color(0.24f, 0.98f, 0.73f, 1.0f);
                m_lockedFontMaterial.color = c;
            }
            return m_lockedFontMaterial;
        }
    }
    
    protected Material NormalFontMaterial
    {
        get
        {
            if (!m_normalMaterial)
            {
                m_normalMaterial = renderer.material;
            }
            return m_normalMaterial;
        }
    }

    public string Name
    {
        get
        {
            return m_name;
        }
    }

    public void Add(string newName, HiddenObject hiddenObject)
    {
        m_name = newName;
        // Each add raises both counts, so adding three objects gives 3 remaining of 3; the name is
        // overwritten, so the last key added is the one shown.
        m_currentCount = ++m_totalCount;

        m_hiddenObjects.Add(hiddenObject);
    }
    
    public void Remove()
    {
        m_currentCount--;
    }

    /// <summary>
    /// The object list is emptied here too, so only objects added afterwards count for the lock
    /// and membership checks.
    /// </summary>
    public void Clear()
    {
        m_name = string.Empty;
        m_currentCount = 0;
        m_totalCount = 0;
        m_hiddenObjects.Clear();
    }

    public bool UpdateName()
    {
        string found = string.Empty;
        if (m_name != string.Empty)
        {
            found = LocalText.Get(m_name);
        }

        // With nothing remaining, the text shows the total (three objects give the localized name
        // plus " x 3"), the label fades, and true reports it complete; a single object gets no
        // suffix.
        if (m_currentCount == 0)
        {
            // done, show faded label
            GetComponent<SpriteText>().Text = found + ((m_totalCount > 1) ? " x " + m_totalCount: string.Empty);
            renderer.material = FadedFontMaterial;
            return true;
        }

        // more to go, show normally
        GetComponent<SpriteText>().Text = found + ((m_totalCount > 1) ? " x " + m_currentCount : string.Empty);
        renderer.material = AnyHiddenObjectsLocked() ? LockedFontMaterial : NormalFontMaterial;
        return false;
    }
    
    public bool IsObjectInLabel(HiddenObject hiddenObject)
    {
        return m_hiddenObjects.Exists(x => x == hiddenObject);
    }

    bool AnyHiddenObjectsLocked()
    {
        return m_hiddenObjects.Exists(x => x.Locked);
    }
}
