using UnityEngine;

public class RemoveItemTab : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnInputDown() {
		// Each press removes one inventory tab.
		InventoryItemTabManager.RemoveTab();
	}
}
