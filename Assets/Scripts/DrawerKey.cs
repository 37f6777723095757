/*
 * A key in the drawer puzzle that remembers its start position. Releasing on it selects or
 * deselects it through the controller, unless it is Used. Placed marks it used and moves it home.
 * ResetPosition makes it available again.
 */
using UnityEngine;

public class DrawerKey : MonoBehaviour 
{
	public DrawerController Controller;

    public StateBool Used;
	public Transform Key;
	public int KeyID;

	Vector3 StartPos;
    public AudioClip Pickup;

	void Start () 
    {
		StartPos = Key.position;
        Used.Value = false;
	}

	void OnInputUp()
    {
        // A key already placed in a slot cannot be picked up until that slot returns it.
        if (!Controller.InputActive() || Used.Value)
        {
            return;
        }
        if (Pickup != null)
        {
            AudioManager.PlaySFX(Pickup);
        }
        Controller.SelectKey(this);
	}

	public void ResetPosition()
    {
        Appearance.CrossfadeTime = 0.2f;
        Used.Value = false;
		Key.position = StartPos;
	}

	public int Placed()
    {
        Used.Value = true;
        Key.position = StartPos;
		return KeyID;
	}
}
