using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu( "Game Building/Meta State" )]
public class MetaState : MonoBehaviour, IStateListener
{
	// This lives in local scope, but you still have to declare the signature.
	// This way you can define a function where you need it.
	public delegate void StandardSyncMod< T >( T input );
	
	[SerializeField]
	protected MetaStateInfo[] m_states = new MetaStateInfo[ 1 ];
	protected int m_state;
	protected bool m_initialized;
	protected List< StateVariable > m_subscribedVars = new List< StateVariable >();
	protected List< IMetaStateControlled > m_controlled = new List< IMetaStateControlled >();

	// Use Controller to search for and return a controller from a transform
	// If t is null it will return null!
	public static MetaState FindController( Transform t )
	{
		for ( ; t != null; t = t.parent )
		{
			MetaState c = t.GetComponent< MetaState >();
			if ( c )
			{
				return c;
			}
		}
		return null;
	}
	
	// Get the current index of our MetaStateInfo
	public int State
	{
		get
		{
			if ( !m_initialized )
			{
				// Reading State before Start runs initialization lazily so it never returns an
				// unevaluated value.
				Initialize();
			}
			return m_state;
		}
	}
	
	// Get all our states to enum over
	public MetaStateInfo[] States
	{
		get
		{
			return m_states;
		}
		set
		{
			m_states = value;
		}
	}

	// Used to clear all information and set it to 1 state.
	public void Reset()
	{
		m_states = new MetaStateInfo[ 1 ];
		m_states[ 0 ] = new MetaStateInfo( this );
		m_states[ 0 ].name = "Default";
		m_states[ 0 ].id = IssueUniqueID();
		Sync();
	}
	
	// When we are informed our state has changed, this method is called.
	// First figure out if what we were looking at changed as a result.
	// If it did, call OnMetaStateChange() on all of our IMetaStateControlled objects.
	public void OnStateChange()
	{
		// Controlled objects are told only when the index actually changes.
		int oldState = State;
		EvaluateState();
		if ( State != oldState )
		{
			foreach ( IMetaStateControlled imsc in m_controlled )
			{
				imsc.OnMetaStateChange();
			}
		}
	}

	public void Sync()
	{
		FindControlled();
		foreach ( IMetaStateControlled imsc in m_controlled )
		{
			// Assigns the controller directly so children skip their own upward search.
			imsc.Controller = this;
			imsc.SyncToMetaState();
		}
	}

	public void StandardSync< T >( UnityEngine.Object obj, ref T[] info ) where T : class, IMetaStateLinked, new()
	{
		StandardSync< T >( obj, ref info, null );
	}
	
	// 1) Construct an array of the appropriate size, one for each state.
	// 2) For each state, try to find an existing entry from the array we being
	// handed in that matches the ID of the state...
	//  a) If one exists, re-use that entry in our new array
	//  b) Otherwise, construct a new entry and add it to our new array in position
	// 3) Replace our info array with our fresh, new array
	// An optional delegate lets the caller modify each newly constructed entry.
	public void StandardSync< T >( UnityEngine.Object obj, ref T[] info, StandardSyncMod< T > modFunc ) where T : class, IMetaStateLinked, new()
	{
		// Matching by id rather than index keeps data attached when states are reordered or
		// removed; entries for deleted states are dropped.
		T[] newInfo = new T[ States.Length ];
		for ( int i = 0; i < States.Length; i++ )
		{
			T pairedInfo = null;
			for ( int j = 0; j < info.Length; j++ )
			{
				if ( info[ j ].StateID == States[ i ].id )
				{
					pairedInfo = info[ j ];
					break;
				}
			}
			if ( pairedInfo == null )
			{
				pairedInfo = new T();
				pairedInfo.StateID = States[ i ].id;
				if ( modFunc != null )
				{
					modFunc( pairedInfo );
				}
			}
			newInfo[ i ] = pairedInfo;
		}
		info = newInfo;
	}
	
	// Generates the next unique ID for use in this object.
	// Inherently an O(x^2) process, but since we shouldn't have tons of these
	// objects on screen, and because IDs should be sequential, this shouldn't
	// wind up being too bad
	public int IssueUniqueID()
	{
		int nextCheck = 0;
		// Ids 0, 1 and 3 in use give 2, so freed ids are reused.
		while ( Array.Exists( States, x => x != null && x.id == nextCheck ) )
		{
			nextCheck++;
		}
		return nextCheck;
	}
	
	// On start, we gotta initialize so we can get a correct State value and
	// have a full listing of the objects we control
	protected void Start()
	{
		Initialize();
	}

	// Find any and all controlled objects and subscribe here to our StateVariable
	// stuff
	// Once that's done, evaluate our state and call the callback function on
	// our controlled items.
	protected void Initialize()
	{
		if ( !m_initialized )
		{
			FindControlled();
			m_initialized = true;
			foreach ( MetaStateInfo msi in m_states )
			{
				foreach ( StateVariableChecker svc in msi.checks )
				{
					// Kept so the same variables can be unsubscribed on destroy or refresh.
					m_subscribedVars.Add( svc.Relevant() );
					StateManager.Subscribe( svc.Relevant(), this );
				}
			}
			EvaluateState();
			// Every controlled object is notified once at start even if the state is still 0.
			foreach ( IMetaStateControlled imsc in m_controlled )
			{
				imsc.OnMetaStateChange();
			}
		}
	}
	
	// Make sure we clean up any state variable subscriptions we created
	protected void OnDestroy()
	{
		foreach ( StateVariable sv in m_subscribedVars )
		{
			StateManager.Unsubscribe( sv, this );
		}
	}
	
	// Search all children of our gameObject for IMetaStateControlled objects, adding
	// them to our controlled list to use later.
	// Can't use GetComponents<>, so we'll have to wade through the array.
	protected void FindControlled()
	{
		m_controlled.Clear();
		List< Transform > currentSearch = new List< Transform >();
		currentSearch.Add( transform );
		while ( currentSearch.Count > 0 )	// we want to check all children recursively
		{
			Transform ts = currentSearch[ currentSearch.Count - 1 ];
			currentSearch.RemoveAt( currentSearch.Count - 1 );
			MetaState ms = ts.GetComponent< MetaState >();
			// The nested MetaState's subtree is skipped whole, children included.
			if ( ms != null && ms != this )
			{
				// don't search nested MetaStates
				continue;
			}
			else
			{
				Component[] cs = ts.GetComponents< Component >();
				foreach ( Component c in cs )
				{
					if ( c is IMetaStateControlled )
					{
						m_controlled.Add( c as IMetaStateControlled );
					}
				}
				foreach ( Transform child in ts )
				{
					currentSearch.Add( child );
				}
			}
		}
	}
	
	// This is an editor function, which can be accessed from the context menu
	// corner of the inspector window when a MetaState is selected.
	// The emitting of this context menu item is controlled by the CanEditMultipleObjects
	// custom editor for MetaState.
	// Since we're going to assume that a given designer has only 1 * MetaState
	// they want to modify at once, this function will take control over the states
	// on the MetaState, which is pretty much selection-independent. 
	[ContextMenu( "Acquire Ownership" )]
	protected void AcquireOwnership()
	{
		foreach ( MetaStateInfo msi in States )
		{
			msi.owner = this;
		}
	}
	
	// This is an editor function, which can be accessed from the context menu
	// corner of the inspector window when a MetaState is selected.
	// Performing a Refresh operation will just recalculate all our callbacks,
	// which allows a designer to see what different StateVariableCheckers do
	// to the state of the MetaState (this is much faster and more graceful
	// than manually flipping around stuff and hitting Play/Stop)
	[ContextMenu( "Refresh" )]
	protected void Refresh()
	{
		if ( !Application.isPlaying )
		{
			Debug.LogWarning( "Cannot refresh while game is not playing." );
			return;
		}
		foreach ( StateVariable sv in m_subscribedVars )
		{
			StateManager.Unsubscribe( sv, this );
		}
		m_initialized = false;
		Initialize();
	}

	// Does all the legwork of figuring out our current state
	private void EvaluateState()
	{
		// State 0 acts as the default and its checks are never tested.
		m_state = 0;
		// States are ordered: the result is the highest index reached while each next state's
		// checks all pass, so with checks passing for 1 but failing for 2, state 3 is never tested
		// and the result is 1.
		while ( m_state < m_states.Length - 1 &&
				Array.TrueForAll( m_states[ m_state + 1 ].checks, (StateVariableChecker svc) => { return svc.Check(); } ) )
		{
			m_state++;
		}
	}
}
