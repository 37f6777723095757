/*
 * Holds one LaunchInfo per MetaState state and starts the current state's action queue when Prompt
 * is called. A prompt can come from a zoomup finishing its opening, when m_promptOnZoomupOpened is
 * set, or from receiving an item, when m_promptOnGetItem is set. The item case works only after
 * OnMetaStateChange has registered the launcher with ItemPresentation.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game Building/Promptable Launcher")]
public class PromptableLauncher : MonoBehaviour, IMetaStateControlled {
	public LaunchInfo[] m_queues = new LaunchInfo[0];
	public bool m_promptOnZoomupOpened;
	public bool m_promptOnGetItem;
	
	private bool m_registeredToItemPresentation;
	
	public ActionQueue ReadyActionQueue {
		// Indexes m_queues by the current state.
		get { return m_queues[Controller.State].actionQueue; }
	}

	protected MetaState m_controller;
	public MetaState Controller {
		get {
			if ((Application.isEditor && !Application.isPlaying) || !m_controller) {
				m_controller = MetaState.FindController(transform);
			}
			return m_controller;
		}
		set { m_controller = value; }
	}

	public void SyncToMetaState(){
		if (Controller != null) {
			Controller.StandardSync<LaunchInfo>(this, ref m_queues);
		}
	}

	/// <summary>
	/// Returns the started coroutine so callers can yield on it, or null when the current state has
	/// no queue.
	/// </summary>
	public Coroutine Prompt() {
		ActionQueue queue = m_queues[Controller.State].actionQueue;
		if (queue != null) {
			return queue.StartActionQueue();
		}
		return null;
	}
	
	/// <summary>
	/// Collects the non-null queues from every state.
	/// </summary>
	public System.Collections.Generic.List<ActionQueue> LaunchesQueues() {
		System.Collections.Generic.List<ActionQueue> queues = new System.Collections.Generic.List<ActionQueue>();
		foreach (LaunchInfo info in m_queues) {
			if (info.actionQueue != null) {
				queues.Add(info.actionQueue);
			}
		}
		return queues;
	}
	
	protected void Reset() {
		m_queues = new LaunchInfo[0];
		SyncToMetaState();
	}

	protected void OnZoomupFinishedOpening() {
		if (m_promptOnZoomupOpened) {
			Prompt();
		}
	}
	
	public void OnMetaStateChange() {
		// Registration is lazy and happens only once, on the first state change.
		if (!m_registeredToItemPresentation && m_promptOnGetItem) {
			m_registeredToItemPresentation = true;
			ItemPresentation.RegisterPromptLauncher(this);
		}
	}
	
	public void OnGetItem() {
		StartCoroutine(_OnGetItem());
	}
	
	public IEnumerator _OnGetItem() {
		// Waits one frame after OnGetItem before prompting.
		yield return null;
		if (m_registeredToItemPresentation && m_promptOnGetItem) {
			Prompt();
		}
	}
}
