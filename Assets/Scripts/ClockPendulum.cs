/*
 * Tells whether the pendulum's current z rotation lies inside a target's angle band: triangle
 * 0–20, diamond 20–35, square 340–360 and circle 325–340 degrees.
 */
using UnityEngine;

public class ClockPendulum : MonoBehaviour {
	[SerializeField] private ClockParentPuzzle m_parentPuzzle;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public bool IsHit(ClockParentPuzzle.TARGETS target)
	{
		switch(target)
		{
			case ClockParentPuzzle.TARGETS.CIRCLE:
				// Unity reports eulerAngles from 0 to 360, so a swing of -10 degrees reads as 350
				// and counts for SQUARE. Angles between 35 and 325 hit no target.
				if ( gameObject.transform.eulerAngles.z >= 325 && gameObject.transform.eulerAngles.z <= 340 )
				{
					return true;
				}	
			break;
			
			case ClockParentPuzzle.TARGETS.DIAMOND:
				if ( gameObject.transform.eulerAngles.z >= 20 && gameObject.transform.eulerAngles.z <= 35 )
				{
					return true;
				}	
			break;
		
			case ClockParentPuzzle.TARGETS.SQUARE:
				if ( gameObject.transform.eulerAngles.z >= 340 && gameObject.transform.eulerAngles.z <= 360 )
				{
					return true;
				}	
			break;
		
			case ClockParentPuzzle.TARGETS.TRIANGLE:
				if ( gameObject.transform.eulerAngles.z >= 0 && gameObject.transform.eulerAngles.z <= 20 )
				{
					return true;
				}
			break;
		}
		
		return false;
	}
}
