/*
 * Same move as its base, except that when the full-version option is off it configures the upsell
 * screen with the destination and the current node, then loads the upsell scene instead. The
 * chosen white or black fade is used either way.
 */
using UnityEngine;

[AddComponentMenu("Game Building/Move To Node Through Paywall")]
public class MoveToNodeThroughPaywall : MoveToNode {
	[SerializeField]
	protected OptionBool m_fullVersionOption;

	public override void ExecuteMove() {
		TransitionSounds.Play(m_moveType);
		if (m_fullVersionOption.Value) {
			if (m_whiteOut) {
				SceneLoader.LoadSceneThroughWhite(m_nodeName);
			} else {
				SceneLoader.LoadSceneThroughBlack(m_nodeName);
			}
		} else {
			UpsellScreen.Configure(m_nodeName, Node.CurrentNode.NodeName, m_fullVersionOption);
			if (m_whiteOut) {
				SceneLoader.LoadSceneThroughWhite(UpsellScreen.SceneName);
			} else {
				SceneLoader.LoadSceneThroughBlack(UpsellScreen.SceneName);
			}
		}
	}
}
