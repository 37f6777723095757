/*
 * Adds a "Bonus Chapter" entry to the extras menu and sends the player into the bonus scenes
 * according to saved state flags. Awake registers Button with the menu at the configured draw
 * order. On a click, Button closes the current extras prefab and then checks, in this order,
 * profile corruption, standard-edition completion, bonus completion and whether the chapter was
 * begun. The first matching case picks the scene that GoToBonusScene loads.
 */
using System;

public class BonusChapterButton : UnityEngine.MonoBehaviour
{
    [Localizable]
    public const string kBonusChapterButtonKey = "Bonus Chapter";
    [Localizable]
    public const string kContentUnavailableKey = "You must complete the standard edition before playing the Bonus Chapter";

    [UnityEngine.SerializeField]
    protected ExtrasSignup m_extras;
    [UnityEngine.SerializeField]
    protected StateString m_profileLocationVar;
    [UnityEngine.SerializeField]
    protected StateBool m_SECompleteVar;
    [UnityEngine.SerializeField]
    protected StateBool m_CECompleteVar;
    [UnityEngine.SerializeField]
    protected StateBool m_CEChapterBegunVar;
    [UnityEngine.SerializeField]
    protected string m_firstCEScene;
    [UnityEngine.SerializeField]
    protected string m_lastCEScene;

    protected virtual void Button()
    {
        if(UnityEngine.GUILayout.Button(LocalText.Get(kBonusChapterButtonKey)))
        {
            ExtrasController.Instance.DestroyPrefab();

            // A corrupted profile takes priority over every other case, and no scene loads.
            if(ProfileManager.CurrentProfile.Corrupted)
            {
                ProfileManager.EnsureProfilesValid();
            }
            else if(!m_SECompleteVar.Value)
            {
                AcknowledgeMessageWindow.Show(LocalText.Get(kContentUnavailableKey));
            }
            else if(m_CECompleteVar.Value)
            {
                // A finished bonus chapter always reopens at its last scene.
                GoToBonusScene(m_lastCEScene);
            }
            else if(!m_CEChapterBegunVar.Value)
            {
                // The flag is set before loading, so later clicks resume from the saved location
                // instead of restarting at the first scene.
                m_CEChapterBegunVar.Value = true;
                GoToBonusScene(m_firstCEScene);
            }
            else
            {
                string currentScene = m_profileLocationVar.Value;
                // With no saved location the click loads nothing.
                if(!String.IsNullOrEmpty(currentScene))
                {
                    GoToBonusScene(currentScene);
                }
            }
        }
    }   

    protected void Awake()
    {
        m_extras.menu.AddButton(Button, m_extras.drawOrder);
    }

    protected virtual void GoToBonusScene(string sceneName)
    {
        SystemGUI.SetStateStack();
        SceneLoader.LoadSceneThroughBlack(sceneName);
    }
}
