/*
 * Polls every frame until the given inventory item is the selected one, then sets the flag to true
 * once; nothing runs unless both are assigned.
 */
using UnityEngine;
using System.Collections;

public class TutorialHeldItem : MonoBehaviour
{
	public InventoryItem m_item;
	public StateBool m_statebool;
	// Use this for initialization
	public void Start ()
	{
		if (m_item!=null && m_statebool!=null)
		{
			StartCoroutine(_itemWatch());
		}
	
	}
	
	public IEnumerator _itemWatch()
	{
		while (InventoryDisplay.CurrentlySelectedItem!=m_item)
		{
			yield return null ;
		}
		m_statebool.Value = true;
	}
}
