/*
 * Forwards a press on this object to m_target as a PreviousItem or NextItem message, depending on
 * m_navType.
 */
using UnityEngine;

public class ExtrasNavButton : MonoBehaviour
{
	public enum NavType
	{
		Back,
		Next
	}

	[SerializeField]
	private GameObject m_target;
	
	public NavType m_navType;
	
	private void OnInputDown( Vector2 position )
	{
		if(m_navType == NavType.Back)
		{
			m_target.SendMessage("PreviousItem");
		}
		else if(m_navType == NavType.Next)
		{
			m_target.SendMessage("NextItem");
		}
	}
}
