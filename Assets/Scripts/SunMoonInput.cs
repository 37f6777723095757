/*
 * A press spins the crystal by Angle*Positions degrees and locks the controller while it turns.
 * After the spin, it reports a new slot stepped by Positions and wrapped into 0..7.
 */
using UnityEngine;
using System.Collections;

public class SunMoonInput : MonoBehaviour 
{
	public int Positions = 2;
	public int Angle = 45;
	public bool Clockwise = true;
	public SunMoonController Controller;
	public Transform Crystal;
	public AudioClip SpinClip;

	void OnInputDown()
	{
		if( !Controller.isLocked() )
		{
			Controller.Lock();
			
			if(SpinClip != null)
			{
				AudioManager.PlaySFX(SpinClip);
			}
			
			StartCoroutine("RotateTo");
		}
	}
	
	IEnumerator RotateTo()
	{
		// The target is whole degrees wrapped once into 0..359. For example, with z at 10, a
		// clockwise spin and 45*2 degrees: 10 - 90 = -80, which wraps to 280.
		int TargetZ = (int)Crystal.rotation.eulerAngles.z;
		if( Clockwise )
		{
			TargetZ -= Angle*Positions;
		}
		else
		{
			TargetZ += Angle*Positions;
		}
		if( TargetZ < 0 )
		{
			TargetZ += 360;
		}
		else if( TargetZ > 359 )
		{
			TargetZ -= 360;
		}
		yield return 0;
		
		// The crystal turns 5 degrees per frame until it is within 1 degree of the target, then
		// snaps to the exact target.
		while(Mathf.Abs(Mathf.DeltaAngle(Crystal.rotation.eulerAngles.z, TargetZ)) > 1f)
		{
			if(Clockwise)
			{
				Crystal.Rotate(0f,0f,-5f);
			}
			else
			{
				Crystal.Rotate(0f,0f,5f);
			}
			yield return 0;
		}
		Quaternion rot = new Quaternion();
		rot.eulerAngles = new Vector3(0f, 0f, (float)TargetZ);
		Crystal.rotation = rot;
		
		// A clockwise spin raises the slot. For example, slot 7 plus 2 gives 9, which wraps to 1.
		int CurrPos = Controller.CurrPos;
		if( Clockwise )
		{
			CurrPos += Positions;
		}
		else
		{
			CurrPos -= Positions;
		}
		if( CurrPos < 0 )
		{
			CurrPos += 8;
		}
		else if( CurrPos > 7 )
		{
			CurrPos -= 8;
		}
		
		Controller.CheckPos(CurrPos);
	}
}
