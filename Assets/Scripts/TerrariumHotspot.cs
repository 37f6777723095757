/*
 * A switch in the terrarium puzzle that can be clicked only while ActiveState equals
 * RequiredState. CheckCollider enables or disables the collider to match. A release toggles every
 * StateBool in EffectedBools. The controller then re-runs CheckCollider on all hotspots and
 * finishes the puzzle once every ClosedBools entry is false.
 */
using UnityEngine;
using System.Collections.Generic;

public class TerrariumHotspot : MonoBehaviour
{
    public TerrariumController Controller;

    public List<StateBool> EffectedBools;

    public StateBool ActiveState;
    public bool RequiredState;

    public AudioClip DrawerClip;

    void Start()
    {
        CheckCollider();
    }

    void OnInputUp()
    {
        // The state check is repeated here because the collider may be out of date until
        // CheckCollider runs again.
        if (RequiredState != ActiveState.Value)
        {
            return;
        }
        if (!Controller.Active)
        {
            return;
        }
        if (DrawerClip != null)
        {
            AudioManager.PlaySFX(DrawerClip);
        }
        Appearance.CrossfadeTime = 0.2f;

        // Each affected flag is flipped, so a bool listed twice would end up unchanged.
        for (int i = 0; i < EffectedBools.Count; i++)
        {
            if (EffectedBools[i].Value)
            {
                EffectedBools[i].Value = false;
            }
            else
            {
                EffectedBools[i].Value = true;
            }
        }

        // The controller refreshes every hotspot's collider, since these toggles may change
        // another hotspot's ActiveState.
        Controller.CheckComplete();
    }

    public void CheckCollider()
    {
        if (RequiredState != ActiveState.Value)
        {
            collider.enabled = false;
        }
        else
        {
            collider.enabled = true;
        }
    }
}
