using UnityEngine;

/**
 * @brief The high-level GUI display for node completeness.
 **/
[AddComponentMenu("GUI/Node Complete Badge")]
public class NodeCompleteBadge : GameGUIItem
{
	protected static NodeCompleteBadge m_instance = null;
	
	/// Make the badge show up without animating it.
	public static void Show() {
		// To show the badge, the animation is sampled at its final frame and stopped, which leaves
		// the end pose without any playback.
		if(m_instance) {
			// Use the animation to do the heavy lifting.
			//  Play it and sample its keyframes at the end values.
			m_instance.animation.Play();
			foreach( AnimationState playingState in m_instance.animation ) {
				playingState.normalizedTime = 1;
			}
			m_instance.animation.Sample();
			m_instance.animation.Stop();
		}
	}
	
	/// Make the badge show up with animation.
	public static void Animate() {
		if(m_instance) {
			m_instance.animation.Play();
		}
	}
	
	/// Make the badge vanish without animation.
	public static void Hide() {
		if(m_instance) {
			m_instance.animation.Play();
			// Use the animation to do the heavy lifting.
			//  Play it and sample its keyframes at the start values.
			foreach( AnimationState playingState in m_instance.animation ) {
				// To hide it, the animation is sampled at its first frame, so the badge is defined
				// by the animation's start keys.
				playingState.normalizedTime = 0;
			}
			m_instance.animation.Sample();
			m_instance.animation.Stop();
		}
	}
	
	protected override void Awake() {
		base.Awake();
		// The latest Awake takes over; an earlier instance is simply replaced.
		m_instance = this;
	}
}
