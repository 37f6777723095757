/*
 * Registers the Play/Continue and New Game buttons on a menu and routes them into a game start.
 * The stored profile location picks the flow: an empty location goes through the difficulty
 * settings screen, which calls StartGame back. StartGame clears the GUI state stack, then loads
 * the credits scene if the completion flag is set, otherwise the start scene or the stored
 * location.
 */
using UnityEngine;

public class PlayButton : MonoBehaviour
{
	[Localizable]
	public const string kPlayButtonKey = "Play";

	[Localizable]
	public const string kNewGameButtonKey = "New Game";

	[Localizable]
	public const string kContinueButtonKey = "Continue";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	[SerializeField]
	protected string m_startScene;

	[SerializeField]
	protected string m_creditsScene;

	[SerializeField]
	protected StateString m_profileLocationVar;
	
	[SerializeField]
	protected StateBool m_SECompleteVar;

	public static bool s_isDisabled = false;

	protected virtual void Button()
	{
		// This is re-checked on every GUI pass: once the completion flag is set, no button is
		// drawn and the static flag reports the button as disabled.
		if (m_SECompleteVar.Value)
		{
			s_isDisabled = true;
			return;
		}
		else
			s_isDisabled = false;

		// Example: a single-profile setup with a stored location gives false, so the label reads
		// Continue and a New Game button is added below it.
		var newProfile = ProfileSettings.AllowMultipleProfiles || m_profileLocationVar.Value == string.Empty;

		if (GUILayout.Button(LocalText.Get(newProfile ? kPlayButtonKey : kContinueButtonKey)))
		{
			if (ProfileManager.CurrentProfile.Corrupted)
			{
				// The current profile could not be loaded; make sure the profiles are valid again.
				ProfileManager.EnsureProfilesValid();
			}
			else
			{
				if (m_profileLocationVar.Value == string.Empty)
				{
					ChooseDifficulty();
				}
				else
				{
					StartGame();
				}
			}
		}

		if (!newProfile)
		{
			if (GUILayout.Button(LocalText.Get(kNewGameButtonKey)))
			{
				// The confirmation window is given ChooseDifficulty, so confirming starts a fresh
				// game through difficulty selection instead of loading the stored location.
				ConfirmNewGameWindow.StartGame = ChooseDifficulty;

				SystemGUI.PushState("confirmNewGame");
			}
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}

	protected virtual void ChooseDifficulty()
	{
		SettingsMenu.DifficultyModeActive = true;
		SettingsMenu.StartGame = StartGame;
		SystemGUI.PushState("settings");
	}

	protected virtual void StartGame()
	{
		// Clear the menu stack.
		SystemGUI.SetStateStack();

		// Get the latest profile.
		string latestLocation = m_profileLocationVar.Value;
		GALDEVEXLoadingScreen.SetEnable(true);

		// SE has been completed: go to the credits instead of back into SE.
		if (m_SECompleteVar.Value)
			SceneLoader.LoadSceneThroughBlack(m_creditsScene);
		else
		{
			if (latestLocation == string.Empty)
			{
				SceneLoader.LoadSceneThroughBlack(m_startScene);
			}
			else
				SceneLoader.LoadSceneThroughBlack(latestLocation);
		}
	}
}
