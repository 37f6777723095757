using UnityEngine;
using System;

/**
 * @brief Script to show whether the player has complete the current node.
 **/
[AddComponentMenu("Node/Node Complete")]
public class NodeComplete : MonoBehaviour, IStateListener {

	/// Array of state conditions for completion.
	public StateVariableChecker[] m_checks = new StateVariableChecker[0];
	
	private bool m_started;
	
	/// Recheck status when requested. 
	public void OnStateChange() {
		CheckStatus( true );
	}
	
	/// Standard MonoBehaviour Start(). 
	protected void Start() {
		m_started = true;
		foreach (StateVariableChecker svc in m_checks) {
			// One subscription per checker; OnDisable removes them, and OnEnable runs Start
			// again on re-enable.
			StateManager.Subscribe( svc.Relevant(), this );
		}
		
		// The first check in Start never animates, and it is skipped entirely for title-init-only
		// nodes.
		if( !GetComponent<Node>().m_titleInitOnly ) {
			CheckStatus( false );
		}
	}
	
	protected void OnEnable() {
		if( m_started ) {
			Start();
		}
	}
	
	/// Standard MonoBehaviour Reset().
	protected void Reset() {
		m_checks = new StateVariableChecker[0];
	}
	
	/// Remove state listenings.
	protected void OnDisable() {
		foreach (StateVariableChecker svc in m_checks) {
			StateManager.Unsubscribe( svc.Relevant(), this );
		}
	}
	
	/// Determines if the current node is complete, and tells the gui to draw it appropriately.
	protected void CheckStatus( bool animate ) {
		// A node with no checks never shows the badge.
		if( m_checks.Length == 0 ) {
			NodeCompleteBadge.Hide();
		} else if( Array.TrueForAll(m_checks, (svc)=>svc.Check()) ) {
			// All checks passed.
			if( animate ) {
				NodeCompleteBadge.Animate();
			} else {
				NodeCompleteBadge.Show();
			}
		} else {
			// Some check failed.
			NodeCompleteBadge.Hide();
		}
	}
}
