using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Game Building/Interact Tip")]
public class InteractTip : MonoBehaviour, IMetaStateControlled
{
	public InteractTipState[] m_info;
	public bool m_useMetaState = false;
	
	/// <summary>
	/// Tunables: three misses within three seconds raise the tip, which then stays for five seconds
	/// unless a hit follows.
	/// </summary>
	protected const float m_noInputTimeOut = 25.0f;
	protected const int m_frustrationInputs = 3;
	protected const float m_frustrationTimeOut = 3.0f;
	protected const float m_frustrationUpTime = 5.0f;
	
	protected static List<SuppressorDelegate> m_suppressors = new List<SuppressorDelegate>();
	
	public static List<SuppressorDelegate> Suppressors
	{
		get
		{
			return m_suppressors;
		}
	}
	
	protected MetaState m_controller;
	protected bool m_active = false;
	protected GameObject m_icon = null;
	protected float m_touchTimer;
	protected float m_frustrationExpiryTimer;
	protected bool m_refreshIconPosition = false;
	protected Vector3 m_oldPosition;
	protected bool m_bMouseWasOverWhileHinting = false;

	private bool hinting = false;
	
	// Returns true when tips should be suppressed for the current frame.
	public delegate bool SuppressorDelegate();
	
	public MetaState Controller
	{
		get
		{
			// this property was added because when asking for the Controller from inspector scripts when the code checked code populated by OnEnable and used
			// when not playing controller was never getting populated
			if ((Application.isEditor && !Application.isPlaying) || !m_controller)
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
	
	public InteractTipState CurrentState
	{
		get
		{
			if ( m_useMetaState )
			{
				// Needs m_info synced to the MetaState; the first entry is used otherwise.
				return m_info[ Controller.State ];
			}
			return m_info[ 0 ];
		}
	}
	
	public void OnMetaStateChange()
	{
		// Nothing to do
	}
	
	public void SyncToMetaState()
	{
		if ( m_useMetaState && Controller != null )
		{
			// Entries made for new states start enabled.
			Controller.StandardSync( this, ref m_info, (InteractTipState its) => { its.enabled = true; } );
		}
	}
	
	protected void Reset()
	{
		m_info = new InteractTipState[ 1 ];
		m_info[ 0 ] = new InteractTipState();
	}
	
	protected void Update()
	{
		// Only active if we're actually targetable
		if ( IsSuppressed() )
		{
			Deactivate();
			return;
		}
		
		// Not dragging over this object: restart the touch clock
		if ( !HybridInput.Dragging || HybridInput.LastHovered != gameObject )
		{
			m_touchTimer = 0.0f;
		}
		if ( m_touchTimer > 0.1f )
		{
			Activate();
		}
		// Several recent inputs that missed their target count as a frustration event
		else if ( HybridInput.RecentInput.FindAll( 
			info => !info.hit && Time.time - info.time < m_frustrationTimeOut ).Count >=
			m_frustrationInputs )
		{
			// Frustration alone never raises tips in hidden-object scenes, though the expiry timer
			// still starts.
			if (!HiddenObjectScene.InHiddenObjectScene())
			{
				Activate();
			}

			// Start the timer to keep the tip around for a while
			m_frustrationExpiryTimer = m_frustrationUpTime;
		}
		// check for frustration tip supplementation
		else if ( m_frustrationExpiryTimer > 0.0f )
		{
			// A hit as the latest input ends the frustration tip early.
			if ( HybridInput.RecentInput.Count > 0 &&
				HybridInput.RecentInput[ 0 ].hit )
			{
				m_frustrationExpiryTimer = 0;
			}
			else
			{
				m_frustrationExpiryTimer -= Time.deltaTime;
			}
		}
		else
		{
			Deactivate();
		}
	}

	public void Hint( bool On )
	{
		hinting = On;
	}
	
	protected void Activate()
	{

		// Runs once per activation; the icon is spawned on first use and kept for later ones.
		if ( !m_active )
		{

			if ( null == m_icon )
			{
				m_icon = InteractTipManager.SpawnIcon( CurrentState.type );
				m_refreshIconPosition = true;
			}
			else if ( transform.position != m_oldPosition )
			{
				m_refreshIconPosition = true;
			}

			if ( m_refreshIconPosition )
			{
				Sprite sprite = GetComponent<Sprite>();
				MeshCollider coll = GetComponent<MeshCollider>();
				float zOffset;
				// Objects above -3000 get a fixed icon depth; deeper ones get theirs 5 units in
				// front.
				if ( transform.position.z > -2500.0f )
					zOffset = -2950.0f;
				else if ( transform.position.z > -3000.0f ) // PotionAtom2 is just below the mixer base
					zOffset = -2950.0f;
				else
					zOffset = transform.position.z - 5f;
				// Anchors the icon on the first point of the first collision polygon when there is
				// one, else on the object's origin.
				if ( sprite != null && coll != null && sprite.m_collisionPolygons != null && sprite.m_collisionPolygons.Length > 0 )
				{
					Vector2 point = sprite.m_collisionPolygons[ 0 ].points[ 0 ];
					Vector3 adjustedPoint = transform.TransformPoint( new Vector3( point.x, point.y, 0 ) );
					m_icon.transform.position = new Vector3( adjustedPoint.x, adjustedPoint.y, zOffset );
				}
				else
				{
					m_icon.transform.position = new Vector3( transform.position.x, transform.position.y, zOffset );
				}
				m_refreshIconPosition = false;
				m_oldPosition = transform.position;
			}

			m_icon.GetComponentInChildren< InteractIcon >().Show();
			m_active = true;

			// Hide the custom cursor while the tip is up if they have it enabled,
			// but only hide if we arent hinting! Hinting seems to make the cursor
			// flicker a lot, so lets show him
			if ( DifficultyManager.s_customCursor && hinting == false )
			{
				CursorController.Visible = false;
			}
		}
	}
	
	protected void Deactivate()
	{
		if ( m_active )
		{
			m_icon.GetComponentInChildren< InteractIcon >().Hide();
			m_active = false;
			hinting = false;
			m_bMouseWasOverWhileHinting = false;
			
			// Needed for when they have the custom cursor active
			if ( DifficultyManager.s_customCursor )
			{
				CursorController.Visible = true;
			}
			
			// Reset our "animation"...
			transform.position = m_oldPosition;
		}
	}
	
	protected bool IsSuppressed()
	{
		return InventoryItemTabManager.CurrentlySelectedItem != null ||
			   SkippableLockout.Active ||
			   SystemGUI.IsOpen ||
			   !Layer.IsInputLayer( gameObject ) ||
			   !CurrentState.enabled ||
				Suppressors.Exists( x => x() ); // Added for StateScript to be able to manually ignore the current frame
	}
	
	protected void OnInputDrag( Vector2 position )
	{
		// do not restart the touch timer/clock while we're colliding w/ the object
		// if this is an "extended" drag
		m_touchTimer += Time.deltaTime;
	}
}
