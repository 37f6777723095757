/*
 * A rotation button that, while the controller is active, plays an optional click and asks the
 * controller to turn the disc in this button's direction.
 */
using UnityEngine;

public class BattleRotate : MonoBehaviour
{
    public BattleController Controller;
    public bool Clockwise;
    public AudioClip ClickClip;
	
    private void OnInputDown()
    {
        if (Controller.Active)
        {
            if (ClickClip != null)
                AudioManager.PlaySFX(ClickClip);
            Controller.StartRotate(Clockwise);
        }
    }

    public void DisableColliders()
    {
        gameObject.collider.enabled = false;
    }

}
