/*
 * Handles input and feedback on the boss for the battle puzzle. Releasing input on the boss asks
 * the controller to attack, but only while a guardian is raised. Attacked plays the strike
 * animation, an optional hurt sound and the flash clip.
 */
using UnityEngine;

public class BattleBoss : MonoBehaviour
{
    public BattleController Controller;
    public Animation Flash;
    public SpriteAnimation Strike;
    public AudioClip GuardAttackClip;
	public AudioClip HurtClip;
  

    private void OnInputUp()
    {
        if (Controller.CanAttack())
        {
            if (GuardAttackClip != null)
                AudioManager.PlaySFX(GuardAttackClip);
            Controller.Attack();
        }
    }

    public void Attacked()
    {
        Strike.Play();
		if (HurtClip != null)
			AudioManager.PlaySFX(HurtClip);
        Flash.Play("Flash");
    }

    public void DisableColliders()
    {
        gameObject.collider.enabled = false;
    }

}
