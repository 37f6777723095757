/*
 * Shows or hides a tutorial panel whenever two state flags change. It is shown while the enabler
 * is set and the disabler is not, provided tutorials are turned on in difficulty settings or the
 * bypass flag is set. Showing and hiding run as fade coroutines over a blackout mesh, holder
 * sprites and text, and the panel is parked far off screen when hidden. Dismissing it sets the
 * disabler and arms the completion action queue, which Update starts once the profile lock is
 * released.
 */
using UnityEngine;
using System.Collections;
using System;

public class JillTutorial : MonoBehaviour, IStateListener
{
	public StateBool	m_enabler;
	public StateBool	m_disabler;
	/// <summary>
	/// True while a fade coroutine runs; HideTutorial ignores non-forced calls in that window, so a
	/// click cannot cut a fade short.
	/// </summary>
	private bool		m_active = false;

	public TaggedText	tutorialText;
	public Sprite[]		m_holderSprites;
	public PixelCorrectSpriteText	m_spriteText;
	public PixelCorrectSpriteText	m_clickToContinueText;
	public PixelCorrectSpriteText[]	m_extraText;

	public MeshRenderer	m_blackout;
	public float		m_targetAlpha;
	public float		m_fadeInTime = .25f;
	public float		m_fadeOutTime = .25f;

	public bool			m_BypassGameOption;

	private Vector3		m_originalPosition;
	private FocusClick	m_focusClick;
	public ActionQueue m_actionQueueOnCompleted;
	private bool		m_launchAQ = false;


	void Start()
	{
		StateManager.Subscribe( m_enabler, this );
		StateManager.Subscribe( m_disabler, this );
		// Evaluates the current flags once, so a tutorial whose enabler is already set appears
		// without waiting for a change.
		CheckState();
	}

	void OnDestroy()
	{
		StateManager.Unsubscribe( m_enabler, this );
		StateManager.Unsubscribe( m_disabler, this );
	}
	
	void Awake()
	{
		m_focusClick = this.GetComponent<FocusClick>();


		// Awake runs before Start, so the shown position is captured here and the panel is moved
		// out of view before CheckState can decide to show it.
		m_originalPosition = gameObject.transform.position;

		gameObject.transform.position = new Vector3( 0, 5000, 0 );
		Hide();
		
	}


	
	void Hide()
	{
		// Stopping every coroutine cancels a fade still in progress, so the latest Show or Hide
		// call wins.
		this.StopAllCoroutines();
		m_focusClick.Unregister();
		StartCoroutine( _Hide() );
	}
	
	void Show()
	{
		this.StopAllCoroutines();
		m_focusClick.Register();
		StartCoroutine( _Show() );
	}

    void Update()
    {
        // The queue launch waits for a frame where the profile is unlocked; the flag is cleared
        // first, so it starts once per dismissal.
        if (!ProfileLock.Locked && m_launchAQ)
        {
            m_launchAQ = false;
            if (m_actionQueueOnCompleted)
            {
                m_actionQueueOnCompleted.StartActionQueue();
            }
        }
    }


	/********
	* Interface Implementations
	********/
	
	public void OnStateChange()
	{
		CheckState();
	}
	
	void CheckState()
	{
		StateVariableChecker	enabler		= new StateVariableChecker( m_enabler );
		StateVariableChecker	disabler	= new StateVariableChecker( m_disabler );
		
		if( enabler.Check() && !disabler.Check() )
		{
			// With tutorials turned off the tutorial is dismissed by force, so its disabler is
			// still set and the completion queue still runs.
			if (DifficultyManager.s_tutorialsEnabled || m_BypassGameOption)
			{
				Show();
			}
			else
			{
				HideTutorial(true);
			}
		}
		else
		{
			Hide();
		}
	}
	
	/*******
	* Coroutines
	*******/
	
	IEnumerator _Show()
	{
		m_active = true;
		// After a 0.1 second delay the panel returns to its captured position and the blackout
		// restarts from fully transparent.
		yield return new WaitForSeconds(.1f);

		gameObject.transform.position = m_originalPosition;
		Debug.Log("m_originalPosition: " + m_originalPosition.ToString());
		
		Color blackout		= Color.black;
		blackout.a			= 0;
		m_blackout.material.color	= blackout;
		m_blackout.enabled			= true;

		m_spriteText.Text = LocalText.Get(Stringx.InterpretEscapeStrings(tutorialText.text)); 
		
		float	startTime	= Time.time;
		float	t			= 0;
		while( t < 1 )
		{
		
			// t is the elapsed fraction of the fade, clamped to 1 so the last frame lands on the
			// target; with a 0.25 second fade, 0.125 seconds in gives t = 0.5, blackout alpha 0.5
			// × m_targetAlpha, holder sprites 0.25 and text 0.5.
			t					= ( Time.time - startTime ) / m_fadeInTime;
			if( t>1 ) t			= 1;
			blackout.a			= t*m_targetAlpha;
			m_blackout.material.color	= blackout;
			
			foreach(Sprite sprite in m_holderSprites){
				Color oldColor = sprite.renderer.material.color;
				// Holder sprites keep their colour and only reach half opacity.
				sprite.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, (t * .5f));
			}
			
			if(m_spriteText){
				m_spriteText.renderer.material.color = new Color(1,1,1, t);
			}
			
			if(m_clickToContinueText){
				m_clickToContinueText.renderer.material.color = new Color(1,1,1, t);
			}
			
			foreach(PixelCorrectSpriteText sprite in m_extraText){
				sprite.renderer.material.color = new Color(1,1,1, t);
			}
			
			yield return 0;
		}
		
		m_active = false;
	}
	
	IEnumerator _Hide()
	{
		m_active = true;
		Color blackout		= Color.black;
		blackout.a			= m_targetAlpha;
		
		float	startTime	= Time.time;
		float	t			= 0;
		while( t < 1 )
		{
		
			t					= ( Time.time - startTime ) / m_fadeOutTime;
			if( t>1 ) t			= 1;
			// Mirror of the fade-in: every alpha runs from its shown value down to zero over
			// m_fadeOutTime.
			blackout.a			= (1 - t) * m_targetAlpha;
			m_blackout.material.color	= blackout;
			
			foreach(Sprite sprite in m_holderSprites){
				Color oldColor = sprite.renderer.material.color;
				sprite.renderer.material.color = new Color(oldColor.r, oldColor.g, oldColor.b, (.5f - t * .5f));
			}
			
			if(m_spriteText){
				m_spriteText.renderer.material.color = new Color(1,1,1, (1 - t));
			}
			
			if(m_clickToContinueText){
				m_clickToContinueText.renderer.material.color = new Color(1,1,1, (1 - t));
			}
			
			foreach(PixelCorrectSpriteText sprite in m_extraText){
				sprite.renderer.material.color = new Color(1,1,1, (1 - t));
			}
			
			yield return 0;
		}
		
		// The panel is parked off screen only once the fade has finished.
		gameObject.transform.position = new Vector3( 0, 5000, 0 ); 
		m_active = false;
	}
	
	public void HideTutorial(bool forceHide=false)
	{
		// A plain call is ignored during a fade; forceHide skips that check.
		if(!forceHide && m_active){return;}
		m_disabler.Value		= true;
		m_launchAQ = true;
		Hide();
	}
}
