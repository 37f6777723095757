/*
 * Action that sends the player to a collectable scene or back from it. If the player is already in
 * m_node, or m_return is set, it returns to the remembered scene. Otherwise it records the current
 * scene and loads m_node.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("")]
public class CollectableNavAction:Action
{
	public string m_node = string.Empty;
	public bool m_return = false;
	
	public override string ActionName{get{ return "Collectable Nav Action";}}
	
	protected override IEnumerator _StartAction(ActionProcessor processor)
	{
		if(!m_return)
		{
			if(Application.loadedLevelName==m_node)
			{
				CollectableController.Return();
			}
			else
			{
				CollectableController.SetPrevScene(Application.loadedLevelName);
				
				SceneLoader.LoadSceneThroughBlack(m_node);
			}
		}
		else
		{
			CollectableController.Return();
		}
		yield return null;
	}
}
