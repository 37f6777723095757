/*
 * Plays m_animations in array order, waiting m_interLaunchDelay seconds after each, so each starts
 * that long after the one before. Calling StaggeredPlay again during a run starts a second
 * sequence alongside the first.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Miscellaneous/Animation Utils/Staggered Animation Play")]
public class StaggeredAnimationPlay : MonoBehaviour
{
	
	public Animation[] m_animations;
	public float m_interLaunchDelay = 0;

	public void StaggeredPlay()
	{
		StartCoroutine(StaggeredPlayCoroutine());
	}
	
	protected IEnumerator StaggeredPlayCoroutine()
	{
		for(int i = 0; i < m_animations.Length; i++)
		{
			m_animations[i].Play();
			// The wait also follows the last animation, which only delays the coroutine's end.
			yield return new WaitForSeconds(m_interLaunchDelay);
		}
	}
}
