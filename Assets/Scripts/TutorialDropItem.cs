/*
 * Once a dropped item settles, copies the completer flag into the toggle flag. After half a second
 * it waits for any animation to finish and for the inventory selection to clear, then assigns
 * once.
 */
using UnityEngine;
using System.Collections;

public class TutorialDropItem : MonoBehaviour
{
	
	public StateBool m_toggle;
	public StateBool m_completer;

	// Use this for initialization
	void Start ()
	{
		if (m_toggle!=null && m_completer!=null)
		{
			StartCoroutine(_dropWatch());
		}
	}
	
	public IEnumerator _dropWatch()
	{
		yield return new WaitForSeconds(.5f);
		if(gameObject.animation!=null)
		{
			while(gameObject.animation.isPlaying)
			{
				yield return null;
			}
		}
		while (InventoryDisplay.CurrentlySelectedItem!=null)
		{
			yield return null ;
		}
		m_toggle.Value = m_completer.Value;
	}
}
