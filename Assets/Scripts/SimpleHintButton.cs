/*
 * Sets the hint button label each frame from HintController. HINT mode shows the hint text once
 * the charge reaches 1, CANTSKIP shows the charging text, and SKIP shows the skip text. The ready
 * sound and particle burst play once per change to ready, guarded by m_playedChargedEffect, which
 * resets whenever the bar is not ready. Pressing the button forwards to HintController.
 */
using UnityEngine;

[AddComponentMenu("GUI/Simple Hint Button")]
public class SimpleHintButton : MonoBehaviour
{
	[SerializeField]
	protected Color m_fullTextColor;
	
	[SerializeField]
	protected Color m_notFullTextColor;
	
	[SerializeField]
	protected Local3dText m_label;
		
	[SerializeField]
	protected TaggedText m_hintText;
	
	[SerializeField]
	protected TaggedText m_skipText;
	
	[SerializeField]
	protected TaggedText m_skipChargingText;
	
	[SerializeField]
	protected AudioClip m_readySFX;
	
	[SerializeField]
	protected ParticleEmitter[] m_emitter;
	
	[SerializeField]
	protected HoverGlow m_hoverGlow;
	
	protected bool m_playedChargedEffect;
	
	void OnInputDown() {
		HintController.PressedHintButton(); 
	}
	
	protected void Update()
	{
		// A registered user that is not a live MonoBehaviour is treated as absent.
		if(HintController.RegisteredHintUser as MonoBehaviour)
		{
			switch(HintController.DetectCurrentHintMode())
			{
			case HintMode.HINT:
				if (HintController.ChargeProgress >= 1f) {
					m_label.m_text = m_hintText;
					m_label.renderer.material.color = m_fullTextColor;
					if (!m_playedChargedEffect) {
						AudioManager.PlaySFX(m_readySFX);
						for (int i = 0; i < m_emitter.Length; i++) {
							m_emitter[i].Emit();
						}
						m_playedChargedEffect = true;
					}
				} else {
					// Clearing the flag lets the effect replay the next time the charge fills.
					m_playedChargedEffect = false;
					m_label.m_text = null;
				}
				break;
            case HintMode.CANTSKIP:
                m_label.m_text = m_skipChargingText;
                m_label.renderer.material.color = m_notFullTextColor;
				m_playedChargedEffect = false;
                break;
			
			case HintMode.SKIP:
				{
					m_label.renderer.material.color = m_fullTextColor;
					m_label.m_text = m_skipText;
					if(!m_playedChargedEffect)
					{
						AudioManager.PlaySFX(m_readySFX);
						for (int i = 0; i < m_emitter.Length; i++) {
							m_emitter[i].Emit();
						}
						m_playedChargedEffect = true;
					}
				}
				break;				
			}
			
			if(m_hoverGlow)
			{
				// Glow depends on the charge alone, so in SKIP mode the label can look ready while
				// the glow stays off.
				m_hoverGlow.CanGlow = (HintController.ChargeProgress == 1);
			}
		}
		else
		{
			m_label.m_text = null;
			if(m_hoverGlow)
			{
				m_hoverGlow.CanGlow = true;
			}
		}
	}
}
