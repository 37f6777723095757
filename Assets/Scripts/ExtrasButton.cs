/*
 * Adds an Extras button to a signup menu when its OptionControlled component reports enabled.
 * Pressing the button empties the SystemGUI stack and loads the extras scene through a black
 * transition.
 */
using UnityEngine;

public class ExtrasButton : MonoBehaviour, IOptionControlled
{
	[Localizable]
	public const string kExtrasButtonKey = "Extras";
	
	[SerializeField]
	protected SystemGUIMenuSignup m_menu;
	
	[SerializeField]
	protected string m_extrasScene;
	
	protected virtual void Button()
	{
		if (GUILayout.Button(LocalText.Get (kExtrasButtonKey)))
		{
			GoToExtras ();
		}
	}
	
	public void OnOptionChange ()
	{
		if (GetComponent <OptionControlled>().Enabled)
		{
			// Button is passed as a draw delegate and placed at the menu's configured drawOrder.
			m_menu.menu.AddButton (Button, m_menu.drawOrder);
		}
	}
	
	protected virtual void GoToExtras()
	{
		// An empty stack closes every SystemGUI mode before the scene changes.
		SystemGUI.SetStateStack (new string[0]);
		
        SceneLoader.LoadSceneThroughBlack(m_extrasScene);
	}
}
