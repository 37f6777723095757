using UnityEngine;

public class AddItemTab : MonoBehaviour {
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public void OnInputDown() {
		// Each press adds one inventory tab.
		InventoryItemTabManager.AddTab();
	}
}
