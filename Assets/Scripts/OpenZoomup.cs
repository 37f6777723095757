using UnityEngine;

[AddComponentMenu("Game Building/Open Zoomup")]
public class OpenZoomup : ItemUser, IManagedInput, IMetaStateControlled, IOptionControlled {
	public Zoomup m_zoomup;
	public int m_priority = 10;
	public bool m_driveAppearance = false;
	
	public LinkedBool[] m_info = new LinkedBool[0];
	
	protected MetaState m_controller;
	public MetaState Controller { 
		get{ 
			// Same lookup rule as the other components: re-found every read in the editor, cached
			// during play.
			if ((Application.isEditor && !Application.isPlaying || !m_controller)) {
				m_controller = MetaState.FindController(transform);
			}
			return m_controller;
		}
		set{
			m_controller = value;
		}
	}
	
	protected OptionControlled m_optionController;
	protected bool m_optionControllerCached;
	public OptionControlled OptionController {
		get {
			// The cached flag stops repeated searches when no option controller exists, since a
			// null result would otherwise trigger the lookup again.
			if (m_optionController == null && !m_optionControllerCached) {
				m_optionController = OptionControlled.FindController(transform);
				m_optionControllerCached = true;
			}
			return m_optionController;
		}
		set {
			// Setting the value, even to null, also counts as cached, so no later search overrides
			// it.
			m_optionController = value;
			m_optionControllerCached = true;
		}
	}
	
	public void OnInputUp(Vector2 position) {
		Open();
	}
	
	public bool OnManagedInputUp() {
		Open();
		return true;
	}
	
	protected void Reset() {
		SyncToMetaState();
	}

	public void OnOptionChange(){
		// while we rely on the meta state to trigger our callback, forward the callback on when our option changes
		OnMetaStateChange();
	}

	// ============= META STATE CONTROLLED ==================

	public void OnMetaStateChange(){
		if (Controller == null) {
			Debug.LogWarning(name + " cannot handle callback without MetaState component");
		} else if (Controller.State >= m_info.Length) {
			Debug.LogWarning(name + " lacks info for state " + Controller.State + ", is it synced?");
		} else {
			// A missing option controller counts as enabled; only the state entry then decides.
			if (m_info[Controller.State].val && (OptionController == null || OptionController.Enabled)) {
				// we want to be open
				Layer.SetLayerRecursive(gameObject, Layer.GetDefault(gameObject));
			} else {
				// we "want" to be closed (this will also restore us to closed when necessary)
				Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
			}
		}
	}

	public void SyncToMetaState(){
		if (Controller != null) {
			Controller.StandardSync<LinkedBool>(
				this,
				ref m_info,
				delegate(LinkedBool lb) {
					lb.val = true;
				}
			);
		}
	}

	// ============= MANAGED INPUT PROVIDER ==================

	public int Priority {
		get {
			return m_priority;
		}
	}

	public bool WantsInput {
		get {
			// Assumes Controller is set and m_info covers the current state; otherwise this read
			// fails.
			return m_info[Controller.State].val && InventoryDisplay.CurrentlySelectedItem != null;
		}
	}

	// ========= ITEM USER & CALLBACK ==========
	
	public override System.Collections.Generic.List<InventoryItem> DesiredItems() {
		System.Collections.Generic.List<InventoryItem> wants = new System.Collections.Generic.List<InventoryItem>();
		
		return wants;
	}
	
	// ========= Internal Functions ==========
	
	private void Open() {
		// first see if there's anything interesting going on
		InventoryItem item = InventoryItemTabManager.CurrentlySelectedItem;
		
		// A selected item is marked as used and kept selected so the zoomup opens with it still
		// active.
		if (item != null) {
			InventoryItemTabManager.UsedSelectedItem = true;
			InventoryItemTabManager.KeepCurrentItemSelected = true;
		}
		
		// open the zoomup
		m_zoomup.SetMetaStateForQuabefen(Controller);
		m_zoomup.Open();
	}
}
