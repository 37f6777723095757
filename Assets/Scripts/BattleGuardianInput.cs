/*
 * Passes presses on a guardian's collider to its parent while the controller is active.
 */
using UnityEngine;

public class BattleGuardianInput : MonoBehaviour
{
    public BattleGuardians Parent;

    private void OnInputDown()
    {
        if(Parent.Controller.Active)
            Parent.Click();
    }

    public void DisableColliders()
    {
        gameObject.collider.enabled = false;
    }

}
