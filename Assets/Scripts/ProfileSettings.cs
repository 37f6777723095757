using UnityEngine;

/// <summary>
/// Build settings for profiles (Resources/Build Settings/ProfileSettings).
/// </summary>
public class ProfileSettings : BuildSettings<ProfileSettings>
{
  [SerializeField]
  protected bool m_allowMultipleProfiles;

  /// <summary>
  /// With several profiles the player names and picks them; with one, a nameless profile is made
  /// silently and the main menu offers Continue and New Game.
  /// </summary>
  public static bool AllowMultipleProfiles
  {
    get { return Instance.m_allowMultipleProfiles; }
  }
}
