using UnityEngine;

public class TellFriendButton : MonoBehaviour
{
    [Localizable]
    public const string kSendFriendTellKey = "Tell a Friend";

    [Localizable]
    public const string kOkKey = "Ok";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	/// <summary>
	/// The share action runs even when LORVOZALib is disabled; only the logging is gated.
	/// </summary>
	protected void Button()
	{
        if (GUILayout.Button(LocalText.Get(kSendFriendTellKey)))
		{

			if (LORVOZALibSettings.EnableLORVOZALib)
			{
				LORVOZALib.LogTellAFriendTapped();
			}
				
			LORVOZALib.SendFriendTell();
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
