/*
 * Plays a configured sequence of legacy Animation clips for each MetaState state, and switches to
 * an alternate set of sequences when the state index goes down and the controller is
 * bidirectional. OnMetaStateChange checks the state first. It then starts _PlayAnimationSequences
 * directly, or, if the last step played was flagged to delay, it waits in _DelayTransition until
 * AllowTransition is called. Each playback coroutine takes a fresh ID and exits after any yield
 * once a newer one has started, so only the latest sequence keeps driving the clips. The very
 * first playback jumps to the state's final pose instead of playing through.
 */
using System.Collections;

using UnityEngine;

public class AnimationController : MonoBehaviour, IMetaStateControlled
{
	public bool m_isBiDirectional;
	/// <summary>
	/// Indexed by MetaState state; m_altStateInfo is read instead only when m_useAltState and
	/// m_isBiDirectional are both set.
	/// </summary>
	public AnimationControllerInfo[] m_stateInfo = new AnimationControllerInfo[0];
	public AnimationControllerInfo[] m_altStateInfo = new AnimationControllerInfo[0];
	
	protected bool m_useAltState;
	/// <summary>
	/// Bumped by every playback start; a running coroutine compares its saved ID against it to
	/// learn it has been replaced.
	/// </summary>
	protected int m_currentCoroutineID;
	protected int m_prevStateIndex;
	protected bool m_allowTransition = true;
	protected float m_randomDelay;
	protected MetaState m_controller;
	/// <summary>
	/// Copied from the step being played; the next OnMetaStateChange reads it to decide whether to
	/// wait for AllowTransition.
	/// </summary>
	protected bool m_delayTransition;
	/// <summary>
	/// False until the first playback, which then jumps to the last step instead of playing the
	/// sequence from its start.
	/// </summary>
	private bool m_setCurrentState;
	
	
	protected int GetNewCoroutineID()
	{
		return ++m_currentCoroutineID;
	}
	
	protected int CurrentCoroutineID
    {
        get{ return m_currentCoroutineID; }
    }
	
	IEnumerator _PlayAnimationSequences()
	{
		int id = GetNewCoroutineID();
		
		AnimationControllerInfo aci = CurrentStateInfo();
		
		int i = 0;
		while( i < aci.TotalAnimationSequences )
		{
			if ( !m_setCurrentState )
			{
				m_setCurrentState = true;
				// Example: with three steps i becomes 2. A non-looping last step is sampled at its
				// end and the coroutine stops. A looping or empty last step falls through and is
				// handled as an ordinary step.
				i = aci.TotalAnimationSequences - 1;
				if ( aci.m_animationName[ i ] != null && aci.m_animationName[ i ] != string.Empty && animation[ aci.m_animationName[ i ] ].wrapMode != WrapMode.Loop && animation[ aci.m_animationName[ i ] ].wrapMode != WrapMode.PingPong && animation[ aci.m_animationName[ i ] ].wrapMode != WrapMode.ClampForever )
				{
					animation.Stop();
					animation[ aci.m_animationName[ i ] ].normalizedTime = 1.0f;
	                animation[ aci.m_animationName[ i ] ].weight = 1.0f;
	                animation[ aci.m_animationName[ i ] ].enabled = true;
	                animation.Sample();
	                animation[ aci.m_animationName[ i ] ].enabled = false;
	                animation[ aci.m_animationName[ i ] ].weight = 0.0f;
				    yield break;	
				}
			}
			if ( id != CurrentCoroutineID )
			    yield break;
			
			
			m_delayTransition = aci.m_delayTransition[ i ];
		
			if ( aci.m_animationName[ i ] != null && aci.m_animationName[ i ] != string.Empty )
			{
				// random delay
				if ( aci.m_randomDelay[ i ] != RandomAnimType.None )
				{
					// Random.Range on floats can return either bound.
					m_randomDelay = Random.Range( aci.m_randomMin[ i ], aci.m_randomMax[ i ] );
					yield return new WaitForSeconds( m_randomDelay );
					
					if ( id != CurrentCoroutineID )
		   				yield break;
				}
				
				// crossfade
				if ( aci.m_crossfade[ i ] == true )
					animation.CrossFade( aci.m_animationName[ i ], aci.m_crossfadeDuration[ i ] );
				else
					animation.Play( aci.m_animationName[ i ] );
				
				// wait for completion?
				if ( animation[ aci.m_animationName[ i ] ].wrapMode != WrapMode.Loop && animation[ aci.m_animationName[ i ] ].wrapMode != WrapMode.PingPong && animation[ aci.m_animationName[ i ] ].wrapMode != WrapMode.ClampForever )
				{
					// The wait lasts only as long as the clip is playing, so the next step starts
					// right after a one-shot clip ends.
					AnimationState playingState = animation[ aci.m_animationName[ i ] ];
					while ( playingState != null && animation.IsPlaying( playingState.name ) )
						yield return null;
				}
				else if ( animation[ aci.m_animationName[ i ] ].wrapMode == WrapMode.Loop && aci.m_randomDelay[ i ] == RandomAnimType.Recurring )
				{
					// A recurring loop repeats until a newer playback replaces this one, so any
					// steps after it are never reached. Each cycle plays one clip length, rewinds
					// to frame 0, then pauses for a fresh random delay.
					while ( id == CurrentCoroutineID )
					{
						yield return new WaitForSeconds( animation[ aci.m_animationName[ i ] ].length );
						if ( id != CurrentCoroutineID )
		   					yield break;
						
						animation.Stop();
						animation[ aci.m_animationName[ i ] ].time = 0.0f;
		                animation[ aci.m_animationName[ i ] ].enabled = true;
		                animation.Sample();
		                animation[ aci.m_animationName[ i ] ].enabled = false;
						
						m_randomDelay = Random.Range( aci.m_randomMin[ i ], aci.m_randomMax[ i ] );
						yield return new WaitForSeconds( m_randomDelay );
						
						if ( id != CurrentCoroutineID )
		   					yield break;
						
						animation.Play( aci.m_animationName[ i ] );
					}
				}
			}
			else
			{
				// Immediately instantiate the current state's last frame
				animation.Stop();
				
				yield return null;
				
				// Searches back from the empty step for the nearest named step in this sequence
				// and samples its end; with i = 0 there is nothing before it to search.
				int j = i;
				bool foundLastFrame = false;
				while( j > 0 )
				{
					j--;
					if ( aci.m_animationName[ j ] != null && aci.m_animationName[ j ] != string.Empty )
					{
						animation[ aci.m_animationName[ j ] ].time = animation[ aci.m_animationName[ j ] ].length;
						animation[ aci.m_animationName[ j ] ].enabled = true;
						animation.Sample();
						animation[ aci.m_animationName[ j ] ].enabled = false;
						foundLastFrame = true;
						break;
					}
				}
				
				if ( !foundLastFrame )
				{
					// Nothing named earlier in this sequence, so this walks back through lower
					// states in m_stateInfo, always the primary set, and samples the last named
					// step of the nearest one.
					int currentstate = Controller.State;
					while( currentstate > 0 )
					{
						currentstate--;
						aci = m_stateInfo[ currentstate ];
						j = aci.TotalAnimationSequences;
						while( j > 0 )
						{
							j--;
							if ( aci.m_animationName[ j ] != null && aci.m_animationName[ j ] != string.Empty )
							{
								animation[ aci.m_animationName[ j ] ].normalizedTime = 1.0f;
				                animation[ aci.m_animationName[ j ] ].weight = 1.0f;
				                animation[ aci.m_animationName[ j ] ].enabled = true;
				                animation.Sample();
				                animation[ aci.m_animationName[ j ] ].enabled = false;
				                animation[ aci.m_animationName[ j ] ].weight = 0.0f;
				                foundLastFrame = true;
								yield break;
							}
						}
					}
				}
				// An empty step ends the sequence; steps after it are not played.
				yield break;
			}
			
			// Looping clips without Recurring reach here at once, so the next step starts while
			// they still play.
			i++;
		}
	}
	
	// Do not use this property in the editor while not playing, you'll be sad
	public MetaState Controller
	{
		get
		{
			// some operations are performed on a prefab with metastate component script
			if ( ((Application.isEditor && !Application.isPlaying) || m_controller == null))
				m_controller = MetaState.FindController( this.transform );
			
			return m_controller;
		}
		set
		{
			m_controller = value;
		}
	}
	
	public void AllowTransition()
	{
		if ( !m_allowTransition )
		{
			m_allowTransition = true;
		}
	}
	
	protected IEnumerator _DelayTransition()
	{
		// Waits a frame at a time until AllowTransition is called, then picks the direction from
		// the state at that moment and records it as the previous state.
		m_allowTransition = false;
		while( !m_allowTransition )
		{
			yield return null;
		}
		
		if ( m_prevStateIndex > Controller.State )
			m_useAltState = true;
		else
			m_useAltState = false;
		
		StartCoroutine( _PlayAnimationSequences() );
		m_prevStateIndex = Controller.State;
	}
	
	public void OnMetaStateChange()
	{
		if ( Controller == null )
		{
			Debug.LogWarning( name + " cannot handle callback without MetaState component" );
			return;
		}
		
		if ( Controller.State >= m_stateInfo.Length )
		{
			Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
			return;
		}
		
		if ( m_delayTransition )
		{
			// The deferred path leaves m_prevStateIndex for _DelayTransition to update.
			StartCoroutine( _DelayTransition() );
			return;
		}
		else if ( !m_setCurrentState )
		{
			// The first playback keeps the current direction flag, which is false unless something
			// set it before.
			StartCoroutine( _PlayAnimationSequences() );
		}
		else
		{
			// Example: moving from state 3 to 1 selects the alternate set; moving from 1 to 3, or
			// staying at 3, selects the primary one.
			if ( m_prevStateIndex > Controller.State )
				m_useAltState = true;
			else
				m_useAltState = false;
			
			StartCoroutine( _PlayAnimationSequences() );
		}
		
		m_prevStateIndex = Controller.State;
	}
	
	public void SyncToMetaState()
	{
		if ( Controller != null )
		{
			// Both arrays are passed by ref so StandardSync can replace them.
			Controller.StandardSync<AnimationControllerInfo>( this, ref m_stateInfo );
			Controller.StandardSync<AnimationControllerInfo>( this, ref m_altStateInfo );
		}
	}
	
	public AnimationControllerInfo CurrentStateInfo()
	{
		// m_useAltState has no effect unless m_isBiDirectional is also set; Controller.State must
		// be in range for whichever array is picked.
		if ( m_useAltState && m_isBiDirectional )
			return m_altStateInfo[ Controller.State ];
			
		return m_stateInfo[ Controller.State ];
	}
}
