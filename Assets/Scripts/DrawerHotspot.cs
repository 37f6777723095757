/*
 * A slot in the drawer puzzle. Its StateInt KeyInt holds the ID of the key placed in it, or -1
 * when empty. A release on it plays a sound and hands the slot to DrawerController.SelectSpot,
 * which either places the carried key or clears the slot.
 */
using UnityEngine;

public class DrawerHotspot : MonoBehaviour 
{
    public DrawerController Controller;
    public StateInt KeyInt;
    public int CorrectKey = 1;

    public AudioClip PlaceClip;

    void OnInputUp()
    {
        if (!Controller.InputActive())
        {
            return;
        }
        if (PlaceClip != null)
        {
            AudioManager.PlaySFX(PlaceClip);
        }
        Controller.SelectSpot(this);
    }

    public void SetKey(int keyid)
    {
        // A key already in the slot goes back to its start through the controller before being
        // overwritten.
        if (KeyInt.Value >= 0)
        {
            Controller.ResetKey(KeyInt.Value);
        }
        KeyInt.Value = keyid;
    }

    /// <summary>
    /// True only when the slot holds CorrectKey; an empty slot (-1) is never complete unless
    /// CorrectKey is -1.
    /// </summary>
    public bool Complete()
    {
        if (KeyInt.Value == CorrectKey)
        {
            return true;
        }
        return false;
    }

    public void ResetSpot()
    {
        if (KeyInt.Value >= 0)
        {
            Controller.ResetKey(KeyInt.Value);
        }
        KeyInt.Value = -1;
    }
}
