/*
 * Asset that pairs a message key with an image for a popup.
 */
using UnityEngine;

public class PopupMessage : ScriptableObject
{
  public string key;
  public Texture2D image;
}
