/*
 * Adds a Support button to one menu. When clicked, it checks Unity's reachability flag: with no
 * connection it shows a native alert with a localized title, message and OK label; otherwise it
 * calls LORVOZALib.ShowSupport.
 */
using UnityEngine;

public class SupportButton : MonoBehaviour
{
    [Localizable]
    public const string kSupportKey = "Support";

    [Localizable]
    public const string kInternetRequiredForBrowserErrorHeader = "Unable to open page";

    [Localizable]
    public const string kInternetRequiredForBrowserErrorBody = "You have to enable an internet connection in order to open this webpage.";

    [Localizable]
    public const string kOkKey = "Ok";

	[SerializeField]
	protected SystemGUIMenuSignup m_menu;

	protected void Button()
	{
        if (GUILayout.Button(LocalText.Get(kSupportKey)))
		{
            // Only NotReachable blocks the request; carrier and local-network reachability both go
            // on to the support page.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                Debug.Log("No internet connection found, did not open webpage");
                EtceteraAndroid.showAlert( LocalText.Get(kInternetRequiredForBrowserErrorHeader),
                                           LocalText.Get(kInternetRequiredForBrowserErrorBody),
                                           LocalText.Get(kOkKey) );
            }
            else
            {
                LORVOZALib.ShowSupport();
            }
		}
	}

	protected void Awake()
	{
		m_menu.menu.AddButton(Button, m_menu.drawOrder);
	}
}
