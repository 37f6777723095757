/*
 * One guardian on the battle disc. When it is the active guardian and the controller is active, a
 * press toggles it between raised (Charged) and lowered, with an optional click sound. While
 * charged, Update makes its sprite follow the last input position at depth -900. Lowering or
 * removing it snaps the sprite back to the position saved in Start. Raise, Lower and Remove report
 * to the controller, which allows attacks only while one is raised.
 */
using UnityEngine;
using System.Collections;

public class BattleGuardians : MonoBehaviour 
{
    public BattleController Controller;

    bool Charged, ActiveGuard;
    public Transform SpriteTrans;
    Vector3 ReturnPos;
    public AudioClip ClickClip;

	void Start () 
    {
        ReturnPos = SpriteTrans.localPosition;
	}
	
    void Update()
    {
        if (!Charged)
            return;
        Vector2 pos = HybridInput.LastInputPosition;
        SpriteTrans.position = new Vector3(pos.x, pos.y, -900);
    }

    public void Click()
    {
        OnInputDown();
    }

    private void OnInputDown()
    {
        if (ActiveGuard && Controller.Active)
        {
            if (ClickClip != null)
                AudioManager.PlaySFX(ClickClip);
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


    public void SetGuardState(bool state)
    {
        ActiveGuard = state;
    }

    /// <summary>
    /// Also clears ActiveGuard, so a used guardian ignores presses until SetGuardState(true) is
    /// called again.
    /// </summary>
    public void Remove()
    {
        Controller.Lowered();
        Charged = false;
        ActiveGuard = false;
        SpriteTrans.localPosition = ReturnPos;
    }

    public void Raise()
    {
        Controller.Raised();
        Charged = true;
    }

    IEnumerator Raising()
    {
        animation.Play("GuardRaise");
        yield return new WaitForSeconds(animation.GetClip("GuardRaise").length);
        Controller.Raised();
        Charged = true;
    }

    public void Lower()
    {
        Controller.Lowered();
        Charged = false;
        SpriteTrans.localPosition = ReturnPos;
    }

    IEnumerator Lowering()
    {
        animation.Play("GuardLower");
        yield return new WaitForSeconds(animation.GetClip("GuardLower").length);
        Controller.Lowered();
        Charged = false;
    }
}
