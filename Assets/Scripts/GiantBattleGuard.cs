/*
 * A guardian the player taps to raise or lower. Raising tells the controller which GuardValue is
 * active and makes the guard's sprite follow the input position. Lowering restores the sprite and
 * clears the controller's attack. Remove does the same visual reset without calling back, and the
 * controller uses it when another guard is raised.
 */
using UnityEngine;

public class GiantBattleGuard : MonoBehaviour
{
    public GiantBattleController Controller;
    private bool Charged;
    public int GuardValue;

    private Vector3 ReturnPos;
    public Transform SpriteTrans;

    public StateBool ShowPower;

    public Animation Animator;

    public AudioClip RaiseClip;

    void Start()
    {
        ShowPower.Value = false;
        // The local position is saved so Remove and Lower can put the sprite back after it has
        // followed the input.
        ReturnPos = SpriteTrans.localPosition;
    }

    void Update()
    {
        if (!Charged)
        {
            return;
        }
        Vector2 Pos = HybridInput.LastInputPosition;
        SpriteTrans.position = new Vector3(Pos.x, Pos.y, -900.0f);
    }

    void OnInputDown()
    {
        // Only Active is checked, so guards can still be toggled after the puzzle is complete if
        // it stays Active.
        if (Controller.Active)
        {
            if (RaiseClip != null)
            {
                AudioManager.PlaySFX(RaiseClip);
            }
            if (Charged)
            {
                Lower();
            }
            else
            {
                Raise();
            }
        }
    }

    public void Remove()
    {
        // Unlike Lower, this leaves the controller's CurrGuard and AttackReady alone.
        Animator.Play("GuardLower");
        Charged = false;
        ShowPower.Value = false;
        SpriteTrans.localPosition = ReturnPos;
    }

    public void Raise()
    {
        Animator.Play("GuardRaise");
        Controller.Raised(GuardValue);
        Charged = true;
        ShowPower.Value = true;
    }

    public void Lower()
    {
        Animator.Play("GuardLower");
        Controller.Lowered();
        Charged = false;
        ShowPower.Value = false;
        SpriteTrans.localPosition = ReturnPos;
    }
}
