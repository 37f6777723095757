/*
 * Scene-navigation hotspot: a tap or click runs ExecuteMove, which plays the transition sound and
 * loads m_nodeName through a white or black fade. While the object is hovered, Update shows its
 * label, and it hides the label when hover moves away. The per-MetaState flags in m_info move the
 * object between its default layer and its ignore-raycast layer.
 */
using UnityEngine;

[AddComponentMenu("Game Building/Move To Node")]
public class MoveToNode : MonoBehaviour, IMetaStateControlled {
	public string m_nodeName;
	public TaggedText m_nodeNameText;
	public bool m_whiteOut;
	public TransitionType m_moveType;
	public bool m_driveAppearance = false;
	
	/// <summary>
	/// One entry per MetaState state, indexed by Controller.State.
	/// </summary>
	public LinkedBool[] m_info = new LinkedBool[0];
	
	protected MetaState m_controller;
	public MetaState Controller { 
		get{ 
			// In the editor outside play mode it re-resolves on every access; in play it caches,
			// and Unity's bool check re-resolves the controller after it is destroyed.
			if ((Application.isEditor && !Application.isPlaying || !m_controller)) {
				m_controller = MetaState.FindController(transform);
			}
			return m_controller;
		}
		set{
			m_controller = value;
		}
	}
	
	public void Update(){
		// The object acts only while it is on layer 0.
		if (gameObject.layer != 0) {
			return;
		}
		if (m_nodeNameText == null) {
			return;
		}
		
		GameObject obj = this.gameObject;
		
		// Hides the label only if this object is the one showing it, so another object's label is
		// left alone.
		if (HybridInput.LastHovered != obj) {
			if (HoverSceneName.HoveredObject == obj) {
				HoverSceneName.Hide();
			}		
		} else if (HoverSceneName.HoveredObject != obj){
			HoverSceneName.Show(m_nodeNameText.text, obj);
		}
	}
	
	public void OnInputUp(Vector2 position) {
		ExecuteMove();
	}
	
	public virtual void ExecuteMove() {
		TransitionSounds.Play(m_moveType);
		if (m_whiteOut) {
			SceneLoader.LoadSceneThroughWhite(m_nodeName);
		} else {
			SceneLoader.LoadSceneThroughBlack(m_nodeName);
		}
	}
	
	protected void Reset() {
		m_nodeName = string.Empty;
		SyncToMetaState();
	}
	
	// ============= META STATE CONTROLLED ==================

	public void OnMetaStateChange(){
		if (Controller == null) {
			Debug.LogWarning(name + " cannot handle callback without MetaState component");
		} else if (Controller.State >= m_info.Length) {
			Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
		} else {
			if (m_info[Controller.State].val) {
				// default
				Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
			} else {
				// Ignore Raycast
				Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
			}
		}
	}

	public void SyncToMetaState(){
		if (Controller == null) {
			return;
		}
		// Entries the delegate is applied to get val set to true.
		Controller.StandardSync<LinkedBool>(
			this,
			ref m_info,
			delegate(LinkedBool lb) {
				lb.val = true;
			}
		);
	}
}
