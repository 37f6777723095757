/*
 * Loops through a set of animations one at a time, holding each for its clip length plus a fixed
 * offset, after first resetting each to its opening frame.
 */
using UnityEngine;
using System.Collections;

public class ImageSlideshow : MonoBehaviour {
	
	[SerializeField]
	private Animation[] m_animations;
	
	[SerializeField]
	private float m_nextImageTimeOffset;
	
	private void Start ()
	{
		foreach(Animation anim in m_animations) {
			anim.Play();
			// Sampling right after Play applies the first frame before the animation is stopped
			// and rewound.
			anim.Sample();
			anim.Stop();
			anim.Rewind();
		}
		
		StartCoroutine(_DoSlideshow());
	}
	
	protected virtual IEnumerator _DoSlideshow()
	{
		int animNum = 0;
		while(true) {
			m_animations[animNum].Play();
			// play the full animation plus an additional time-slice 
			yield return new WaitForSeconds(m_animations[animNum].clip.length + m_nextImageTimeOffset);
			
			animNum++;
			if(animNum >= m_animations.Length) {
				animNum = 0;
			}
		}
	}
}
