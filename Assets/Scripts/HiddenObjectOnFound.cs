/*
 * Keeps a static registry from each HiddenObject to the handler enabled for it. Callers can then
 * ask, by object, for a pickup sound override or start an on-found coroutine on that handler. The
 * base handler does nothing; subclasses override OverridePickupSound, PickupSound and
 * OnFoundCoroutine.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("Activity/Hidden Object Scene/On-found")]
public class HiddenObjectOnFound : MonoBehaviour
{
    protected static Dictionary<HiddenObject, HiddenObjectOnFound> m_extant = new Dictionary<HiddenObject, HiddenObjectOnFound>();

    public HiddenObject m_hiddenObject;

    private bool m_started;

    public static bool Exists(HiddenObject ho)
    {
        return m_extant.ContainsKey(ho);
    }

    public static bool CheckPickupSoundOverride(HiddenObject ho)
    {
        // An override applies only when a handler is registered and it opts in.
        return Exists(ho) && m_extant[ho].OverridePickupSound;
    }

    public static AudioClip GetPickupSoundOverride(HiddenObject ho)
    {
        if(!Exists(ho)) { return null; }
        return m_extant[ho].PickupSound(ho);
    }

    public static Coroutine OnFound(HiddenObject ho)
    {
        if(Exists(ho)) 
        { 
            var obj = m_extant[ho];
            // The coroutine runs on the handler, so it stops if that handler's GameObject is
            // deactivated or destroyed; null is returned when no handler is registered.
            return obj.StartCoroutine(obj.OnFoundCoroutine(ho));
        }
        return null;
    }

    protected virtual bool OverridePickupSound
    {
        get { return false; }
    }

    protected virtual void Start()
    {
        // Registration happens in Start and again in OnEnable after a disable, with removal in
        // OnDisable.
        m_extant[m_hiddenObject] = this;
        m_started = true;
    }

    protected virtual void OnEnable()
    {
        // OnEnable runs before the first Start, so this flag leaves the first registration to
        // Start.
        if(m_started) { m_extant[m_hiddenObject] = this; }
    }

    protected virtual void OnDisable()
    {
        m_extant.Remove(m_hiddenObject);
    }

    protected virtual AudioClip PickupSound(HiddenObject ho)
    {
        return null;
    }

    protected virtual IEnumerator OnFoundCoroutine(HiddenObject ho)
    {
        yield break;
    }
}
