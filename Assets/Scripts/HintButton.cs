/*
 * Shows HintController's charge on a meter by posing the charging clip at the charge fraction each
 * frame. When the charge reaches 1, _Activate plays the filled sound, fades in the full sprite and
 * restores the particle ranges cached in Awake. It holds the meter full until the charge drops,
 * then fades the sprite out and plays the used sound. Update also picks hint or skip label text
 * from the detected mode and shows or hides HintInstruction to match. Pressing the button forwards
 * to HintController.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GUI/Hint Button")]
public class HintButton : Button3D
{
	public Animation m_meterAnimation;
	
	public AnimationClip m_chargingAnimation;
	public AnimationClip m_dischargingAnimation;
	
    public Sprite m_hintfull = null;
    private SpriteUV m_hintfullUV;
	
	public ParticleEmitter m_hintEmitter;
	
	private float m_minSize;
	private float m_maxSize;
	private float m_minEnergy;
	private float m_maxEnergy;
	private float m_minEmission;
	private float m_maxEmission;

    public AudioClip m_hintFilled;
    public AudioClip m_hintUsed;

	private HintMode m_lastState;
	
	[SerializeField]
	protected Sprite m_icon;
	
	[SerializeField]
	protected SpriteText m_label;
	
	[SerializeField]
    protected TaggedText m_hintText;
	
	[SerializeField]
	protected TaggedText m_skipText;
	
	[SerializeField]
	protected TaggedText m_skipChargingText;
		
	/// <summary>
	/// True while _Activate runs. It stops Update from starting another run or posing the meter in
	/// the meantime.
	/// </summary>
	private bool m_hintAnimPlaying;

	private void Awake()
	{
	    // The full sprite's UV is cached and cleared, so the sprite starts blank and _Activate can
	    // fade it in and back out.
	    m_hintfullUV = m_hintfull.GetSpriteUV();
		m_hintfull.SetSpriteUV(null);
	
		// Emitter ranges are cached here so that every _Activate run can restore them.
		m_minSize = m_hintEmitter.minSize;
		m_maxSize = m_hintEmitter.maxSize;
		m_minEnergy = m_hintEmitter.minEnergy;
		m_maxEnergy = m_hintEmitter.maxEnergy;
		m_minEmission = m_hintEmitter.minEmission;
		m_maxEmission = m_hintEmitter.maxEmission;		
		m_hintEmitter.emit = true;
	}		

	private void OnButtonPressed()
	{
		HintController.PressedHintButton();
	}
	
	private IEnumerator _Activate()
	{
		m_hintAnimPlaying = true;
		
		if ( m_hintFilled != null )
		{
			AudioManager.PlaySFX( m_hintFilled );
		}
		m_hintEmitter.emit = true;
	    m_hintfull.FadeToSpriteUV(m_hintfullUV, 0.5f);
		
		m_hintEmitter.minSize = m_minSize;     
      	m_hintEmitter.maxSize = m_maxSize;      
      	m_hintEmitter.minEnergy = m_minEnergy;  
      	m_hintEmitter.maxEnergy = m_maxEnergy;  
      	m_hintEmitter.minEmission = m_minEmission;
      	m_hintEmitter.maxEmission = m_maxEmission;
		
		m_meterAnimation.Stop();
		// Poses the meter at the end of the charging clip without playing it. The clip is sampled
		// at full weight, then its state is disabled so nothing plays on.
		m_meterAnimation[m_chargingAnimation.name].normalizedTime = 1.0f;
		m_meterAnimation[m_chargingAnimation.name].weight = 1.0f;
		m_meterAnimation[m_chargingAnimation.name].enabled = true;
		m_meterAnimation.Sample();
		m_meterAnimation[m_chargingAnimation.name].enabled = false;
		m_meterAnimation[m_chargingAnimation.name].weight = 0.0f;
		
		m_hintEmitter.emit = false;
		
		// Holds until HintController reports a charge below 1.
		while( HintController.ChargeProgress >= 1.0f ) 
        {
            yield return null;
        }

		m_hintfull.FadeToSpriteUV(null, 0.5f);
		
		if ( m_hintUsed != null )
		{
			AudioManager.PlaySFX( m_hintUsed );
		}
		
        while( m_meterAnimation.isPlaying ) 
        {
            yield return null;
        }
		
		
		m_hintAnimPlaying = false;
	}
    
    protected override void Update()
	{
		// call base Update to set color
		base.Update();
      	m_label.renderer.enabled = GameGUIManager.Visible;

		// While _Activate is running, only this line sets emission. Otherwise the meter branch
		// below turns emission off again in the same frame.
		m_hintEmitter.emit = GameGUIManager.Visible; 
		
		if (HintController.ChargeProgress >= 1.0f && !m_hintAnimPlaying)
		{
			StartCoroutine(_Activate());
		}
		else
		{
		     //
		    // Update the hint animation state
		    
		    if (!m_hintAnimPlaying)
		    {
				// Clamped so any charge above 1 poses the clip's end. A charge of 0.4 poses the
				// clip 40% of the way through.
				float t = Mathf.Min(1.0f, HintController.ChargeProgress);
				
				m_meterAnimation.Stop();
				m_meterAnimation[m_chargingAnimation.name].normalizedTime = t;
				m_meterAnimation[m_chargingAnimation.name].weight = 1.0f;
				m_meterAnimation[m_chargingAnimation.name].enabled = true;
				m_meterAnimation.Sample();
				m_meterAnimation[m_chargingAnimation.name].enabled = false;
				m_meterAnimation[m_chargingAnimation.name].weight = 0.0f;
				
				m_hintEmitter.emit = false;
		    }
		}
		
        //
		// Get the next hint and update/show/hide the icon

        if (null != (MonoBehaviour)HintController.RegisteredHintUser)
        {
            var mode = HintController.DetectCurrentHintMode();

            if (mode == HintMode.HINT)
            {
                if (m_lastState != HintMode.HINT)
                {
                    m_lastState = HintMode.HINT;
                }

                // The label is looked up and localized again every frame.
                m_label.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_hintText.text));

                if (HintInstruction.GetActive())
                {
                    HintInstruction.SetActive(false);
                }
            }
            else if (mode == HintMode.CANTSKIP)
            {
                // CANTSKIP is handled like SKIP: skip text, instruction shown, and the last state
                // recorded as SKIP.
                if (m_lastState != HintMode.SKIP)
                {
                    m_lastState = HintMode.SKIP;
                }

                m_label.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_skipText.text));

                if (!HintInstruction.GetActive())
                {
                    HintInstruction.SetActive(true);
                }
            }
            else if (mode == HintMode.SKIP)
            {
                if (m_lastState != HintMode.SKIP)
                {
                    m_lastState = HintMode.SKIP;
                }

                m_label.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_skipText.text));

                if (!HintInstruction.GetActive())
                {
                    HintInstruction.SetActive(true);
                }
            }
        }
        else
        {
            // With no registered user, the button falls back to the hint label and hides the
            // instruction.
            if (m_lastState != HintMode.HINT)
            {
                m_lastState = HintMode.HINT;
            }

            m_label.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_hintText.text));

            if (HintInstruction.GetActive())
            {
                HintInstruction.SetActive(false);
            }
        }
	}
}
