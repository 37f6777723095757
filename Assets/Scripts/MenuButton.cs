/*
 * Opens the in-game menu through SystemGUI when its button is pressed.
 */
using UnityEngine;

[AddComponentMenu("GUI/Menu Button")]
public class MenuButton : MonoBehaviour
{
  public void OnButtonPressed()
  {
    SystemGUI.StartInGameMenu();
  }
}
