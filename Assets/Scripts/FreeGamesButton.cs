/*
 * If the external library is enabled in its settings, Awake registers a localized button on the
 * configured menu that asks the library to show more games.
 */
using UnityEngine;

public class FreeGamesButton : MonoBehaviour
{
	[Localizable]
	public const string kMoreGamesKey = "Free Games";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;
	
	protected void Button()
	{
		if (GUILayout.Button(LocalText.Get(kMoreGamesKey)))
		{
			LORVOZALib.ShowMoreGames();
		}
	}
	
	protected void Awake()
	{
		if (LORVOZALibSettings.EnableLORVOZALib)
			m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
