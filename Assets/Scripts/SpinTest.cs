/*
 * Each frame, spreads the guards around an ellipse, starting at the disc's z rotation and stepping
 * 72 degrees per guard.
 */
using UnityEngine;

public class SpinTest : MonoBehaviour {
	public Transform Disc;
	public Transform[] Guards;
	public float xRadius;
	public float yRadius;
	
	void Update () {

		float x;
		float y = 0;



		float Angle = Disc.localRotation.eulerAngles.z;

		for(int i = 0; i < Guards.Length; i++)
		{
			x = Mathf.Sin(Mathf.Deg2Rad * Angle) * xRadius;
			y = Mathf.Cos(Mathf.Deg2Rad * Angle) * yRadius;

			// Negating x mirrors the sweep direction; each guard keeps its own z.
			Guards[i].transform.localPosition = new Vector3(-x, y, Guards[i].transform.localPosition.z);


			Angle += 72;

			if( Angle >= 360)
			{
				Angle -= 360;
			}

			if(Angle <= 0)
			{
				Angle += 360;
			}
		}


	}
}
