using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu( "Game Building/Appearance" )]
public class Appearance : MonoBehaviour, IMetaStateControlled, IOptionControlled
{
	/// <summary>
	/// Shared by all appearances; SetStateVarsAction sets it around a batched state change and
	/// zeroes it after.
	/// </summary>
	public static float CrossfadeTime { get; set; }

	public AppearanceInfo[] m_vis = new AppearanceInfo[ 0 ];

	protected MetaState m_controller;
	protected OptionControlled m_optionController = null;
	protected bool m_optionControllerCached = false;
	protected List< GameObject > m_controlled = new List< GameObject >();
	protected Dictionary< Sprite, SpriteUV > m_defaultSpriteUVs = new Dictionary< Sprite, SpriteUV >();

	// Use Controller to search for and return a controller from a transform
	// If t is null it will return null!
	public static Appearance FindController( Transform t )
	{
		for ( ; t != null; t = t.parent )
		{
			Appearance c = t.GetComponent< Appearance >();
			if ( c )
			{
				return c;
			}
		}
		return null;
	}

	public MetaState Controller
	{
		get
		{
			//	this property was added because when asking for the Controller from inspector scripts when the code checked code populated by OnEnable and used
			//	when not playing controller was never getting populated
			if (( Application.isEditor && Application.isPlaying == false ) || !m_controller )
			{
				m_controller = MetaState.FindController( transform );
			}
			return m_controller;
		}
		set
		{
			m_controller = value;
		}
	}

	public OptionControlled OptionController
	{
		get
		{
			// The cached flag lets a missing controller be looked up only once, since a null
			// result would otherwise repeat the search.
			if ( !m_optionController && !m_optionControllerCached )
			{
				m_optionController = OptionControlled.FindController( transform );
				m_optionControllerCached = true;
			}
			return m_optionController;
		}
		set
		{
			m_optionController = value;
			m_optionControllerCached = true;
		}
	}

	public void OnOptionChange()
	{
		UpdateVisibility();
	}

	public void OnMetaStateChange()
	{
		UpdateVisibility();
	}
	
	// Keeps one AppearanceInfo per state of the MetaState, in the MetaState's order.
	public void SyncToMetaState()
	{
		if ( Controller != null )
		{
			Controller.StandardSync( this, ref m_vis );
		}
	}
	
	/// <summary>
	/// Assumes m_vis is synced; an out-of-range state throws here, which UpdateVisibility guards
	/// against.
	/// </summary>
	public AppearanceInfo CurrentAppearance()
	{
		return m_vis[ Controller.State ];
	}

	protected void Awake()
	{
		FindControlledObjects();
	}

	protected void Reset()
	{
		m_vis = new AppearanceInfo[ 0 ];
		SyncToMetaState();
	}

	protected void FindControlledObjects()
	{
		m_controlled.Clear();
		FindControlledObjects( transform );
	}

	protected void FindControlledObjects( Transform t )
	{
		// Objects under a nested Appearance belong to that one; its default sprite UVs are not
		// recorded here either.
		Appearance appearance = t.GetComponent< Appearance >();
		if ( appearance && appearance != this )
		{
			// Do not recurse into nested appearances
			return;
		}
		m_controlled.Add( t.gameObject );
		Sprite sprite = t.GetComponent< Sprite >();
		if ( sprite )
		{
			// Records the sprite's UV at Awake so a later state can fade back to the authored
			// look.
			m_defaultSpriteUVs[ sprite ] = sprite.GetSpriteUV();
		}
		foreach ( Transform c in t )
		{
			FindControlledObjects( c );
		}
	}
	
	protected void UpdateVisibility()
	{
		if ( Controller == null )
		{
			Debug.LogWarning( name + " cannot handle callback without MetaState component" );
			return;
		}
		// A state added without syncing would index past m_vis.
		if ( Controller.State >= m_vis.Length )
		{
			Debug.LogWarning( name + " lacks info for state " + Controller.State + ", is it synced?" );
			return;
		}
		
		AppearanceInfo info = CurrentAppearance();
		// A disabled option hides the object even when the state says visible.
		bool v = info.Visible && ( !OptionController || OptionController.Enabled );
		foreach ( GameObject go in m_controlled )
		{
			// Distort stuff
			VeltaliaSpriteDistorter dist = go.GetComponent< VeltaliaSpriteDistorter >();
			
			if ( dist != null )
			{
				if ( v )
				{
					dist.StartDistortion();
				}
				else
				{
					dist.StopDistortion();
				}
			}
			
			// Animated stuff
			SpriteAnimation a = go.GetComponent< SpriteAnimation >();
			
			if ( a != null )
			{
				if ( !v )
				{
					a.Stop();
				}
				else if ( go == gameObject && info.newSprite != null )
				{
					// If the we're the owner and we're overriding the sprite, then we
					// don't want to do anything w/ the animator.
					a.Stop();
				}
				else if ( a.m_playOnAwake )
				{
					a.Play();
				}
			}
			
			// Static sprites
			Sprite sprite = go.GetComponent< Sprite >();
			
			if ( sprite != null )
			{
				if ( !v )
				{
					// Fading to a null UV is how a sprite is hidden.
					sprite.FadeToSpriteUV( null, CrossfadeTime );
				}
				else if ( go == gameObject && info.newSprite != null )
				{
					sprite.FadeToSpriteUV( info.newSprite, CrossfadeTime );
				}
				else
				{
					sprite.FadeToSpriteUV( m_defaultSpriteUVs[ sprite ], CrossfadeTime );
				}
			}
			else
			{
				// Static meshes
				MeshRenderer mesh = go.GetComponent< MeshRenderer >();
				if ( mesh )
				{
					mesh.enabled = v;
				}
				
				// Skinned meshes
				SkinnedMeshRenderer smesh = go.GetComponent< SkinnedMeshRenderer >();
				if ( smesh )
				{
					smesh.enabled = v;
				}
			}

			// Hide stuff
			NonlockoutParticles nlParticle = go.GetComponent< NonlockoutParticles >();
			// Nonlockout particles take priority; plain emitters are only toggled when that
			// component is absent.
			if ( nlParticle )
			{
				nlParticle.MetaEnabled = v;
			}
			else
			{
				CustomMeshParticleEmitter part = go.GetComponent< CustomMeshParticleEmitter >();
				ParticleEmitter emit = go.GetComponent< ParticleEmitter >();
				if ( part )
				{
					part.m_emit = v;
				}
				else if ( emit )
				{
					emit.emit = v;
				}
			}
		}
	}
}
