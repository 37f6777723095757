/*
 * Relays an input release as OnButtonPressed, but only while the GUI is interactive.
 */
using UnityEngine;

[AddComponentMenu("GUI/Button 3D")]
public class Button3D : GameGUIItem
{
  void OnInputUp()
  {
    if( GameGUIManager.Interactive )
      SendMessage("OnButtonPressed");
  }
}
