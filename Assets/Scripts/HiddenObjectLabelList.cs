/*
 * Serialized holder exposing the inspector-assigned label and strikeout sprite arrays through
 * read-only properties.
 */
using UnityEngine;

[AddComponentMenu("Hidden Object Scenes/Label List")]
public class HiddenObjectLabelList : MonoBehaviour
{
	[SerializeField] private HiddenObjectLabel[] m_labels;
	[SerializeField] private Sprite[] m_strikeouts;
	
	public HiddenObjectLabel[] Labels
	{
		get { return m_labels; }
	}
	
	public Sprite[] Strikeouts
	{
		get { return m_strikeouts; }
	}
}
