/*
 * Receives the selected inventory item on a click and passes it to User, which decides whether it
 * was used; the object sits on its ignore layer while no item is selected, so it takes input only
 * during item use.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Input/Item Catcher")]
public class ItemCatcher : ItemUser {
    public ICaughtItemUser User { get; set; }

    public void OnInputUp()
    {
        var selectedItem = InventoryDisplay.CurrentlySelectedItem;

        // User must be assigned before a click; a true result flags the selected item as consumed.
        if (User.ItemUsed(selectedItem))
        {
            InventoryDisplay.UsedSelectedItem = true;
        }
    }

    public override List<InventoryItem> DesiredItems()
    {
        return User.DesiredItems();
    }

	protected override void Start() {
		base.Start();
		InventoryDisplay.SelectedItemChanged += OnSelectedItemChanged;

        Layer.SetLayerRecursive(gameObject, Layer.GetIgnore(gameObject));
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		InventoryDisplay.SelectedItemChanged -= OnSelectedItemChanged;
	}

    protected void OnSelectedItemChanged(InventoryItem newItem)
    {
        if (newItem == null)
        {
            Layer.SetLayerRecursive(this.gameObject, Layer.GetIgnore(this.gameObject));
        }
        else
        {
            Layer.SetLayerRecursive(this.gameObject, Layer.GetDefault(this.gameObject));
        }
    }

}
