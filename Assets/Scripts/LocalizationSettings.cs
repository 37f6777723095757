/*
 * Holds the localization mode, the language detection switch, the default language and the
 * available languages, and exposes each as a static read-only property on the shared settings
 * instance.
 */
using UnityEngine;

/// <summary>
/// Build settings for the localization project.
/// </summary>
public class LocalizationSettings : BuildSettings<LocalizationSettings>
{
  [SerializeField]
  protected LocalizationMode m_mode;

  [SerializeField]
  protected bool m_detectLanguage;

  [SerializeField]
  protected string m_defaultLanguage = "English";

  /// <summary>
  /// Each name is a file name stem: LocalText copies each &lt;name&gt;.txt into the localization
  /// folder.
  /// </summary>
  [SerializeField]
  protected string[] m_availableLanguages = new string[] { "English" };

  public static LocalizationMode Mode
  {
    get { return Instance.m_mode; }
  }

  public static string DefaultLanguage
  {
    get { return Instance.m_defaultLanguage; }
  }

  public static string[] AvailableLanguages
  {
    get { return Instance.m_availableLanguages; }
  }

  public static bool DetectLanguage { get { return Instance.m_detectLanguage; } }
}
