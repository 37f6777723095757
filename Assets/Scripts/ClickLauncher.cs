/*
 * Starts an ActionQueue picked by the current MetaState state when the object is clicked. It also
 * moves its GameObject between the default and ignore layers, depending on whether any input
 * handler on it wants input. On release it offers the input to every IManagedInput component on
 * the same object, itself included, from highest to lowest priority, and stops at the first one
 * that handles it. State and option changes both trigger a fresh layer calculation.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A component that triggers an ActionQueue when clicked.
/// </summary>
[AddComponentMenu("Game Building/Click Launcher")]
public class ClickLauncher : MonoBehaviour, IManagedInput, IMetaStateControlled, IOptionControlled {
	/// <summary>
	/// Indexed by Controller.State, so it needs an entry for every state the controller can be in,
	/// or lookups throw.
	/// </summary>
	public LaunchInfo[] m_queues = new LaunchInfo[0];
	public int m_priority = 0;
	
	protected MetaState m_controller;
	protected OptionControlled m_optionController;
	protected bool m_optionControllerCached = false;
	protected List<IManagedInput> m_minions = null;
	
	public MetaState Controller {
		get {
			// In edit mode the controller is looked up on every access; at runtime only when the
			// cached reference is missing or destroyed.
			if((Application.isEditor && !Application.isPlaying) || !m_controller) {
				m_controller = MetaState.FindController( transform );
			}
			
			return m_controller;
		}
		set {
			m_controller = value;
		}
	}
	
	public OptionControlled OptionController {
		get {
			// The flag also caches a null result, so a missing option controller is searched for
			// only once.
			if(!m_optionController && !m_optionControllerCached) {
				m_optionController = OptionControlled.FindController( transform );
				m_optionControllerCached = true;
			}
			
			return m_optionController;
		}
		set {
			m_optionController = value;
			m_optionControllerCached = true;
		}
	}
	
	public int Priority {
		get { return m_priority; }
	}
	
	public bool WantsInput {
		get {
			return (m_queues[ Controller.State ].actionQueue != null);
		}
	}
	
	protected List<IManagedInput> Minions {
		get {
			if(m_minions == null) {
				m_minions = new List<IManagedInput>();
				
				// GetComponents also returns this ClickLauncher, so it ranks itself among its own
				// minions.
				foreach(Component childComponent in gameObject.GetComponents(typeof(IManagedInput))) {
					m_minions.Add( (IManagedInput)childComponent );
				}
				
				// Sorts in descending order, so an ItemClickLauncher at priority 10 is asked
				// before this launcher at 0. The list is built once, so components added later are
				// never included.
				m_minions.Sort( delegate( IManagedInput a, IManagedInput b ) {
					return b.Priority - a.Priority;
				});
			}
			
			return m_minions;
		}
	}
	
	protected void Reset() {
		m_queues = new LaunchInfo[0];
		
		SyncToMetaState();
	}
	
	public void OnMetaStateChange() {
		UpdateLayer();
	}
	
	public void OnOptionChange() {
		UpdateLayer();
	}
	
	public void SyncToMetaState() {
		if(Controller != null) {
			Controller.StandardSync( (UnityEngine.Object)this, ref m_queues );
		}
	}
	
	public void OnInputUp( Vector2 point ) {
		foreach(IManagedInput childInput in Minions) {
			if(childInput.OnManagedInputUp()) {
				break;
			}
		}
	}
	
	public bool OnManagedInputUp() {
		ActionQueue launchQueue = m_queues[ Controller.State ].actionQueue;
		if(launchQueue != null) {
			launchQueue.StartActionQueue();
			return true;
		}
		
		return false;
	}
	
	protected void UpdateLayer() {
		if(Controller == null) {
			Debug.LogWarning( name + " cannot handle callback without MetaState component" );
			return;
		}
		
		// The object stays clickable only when options allow it (or none exist) and at least one
		// minion wants input now.
		bool active = ((!OptionController || OptionController.Enabled) &&
					   Minions.Exists( delegate(IManagedInput minion) {
			return minion.WantsInput;
		} ));
		
		if(active) {
			gameObject.layer = Layer.GetDefault( gameObject );
		} else {
			gameObject.layer = Layer.GetIgnore( gameObject );
		}
	}
}
