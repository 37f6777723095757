using UnityEngine;
using System;
using System.Globalization;

/// <summary>
/// The part of LocalText that picks the current language from LocalizationSettings.
/// </summary>
public partial class LocalText
{
  // Data ---

  protected static string s_currentLanguage;

  /// <summary>
  /// Name of the current language. It names the values file (&lt;name&gt;.txt) and is the suffix
  /// of localized images. When DetectLanguage is set, the system language is used if it is one of
  /// AvailableLanguages; otherwise the default language. Chosen once, on first use.
  /// </summary>
  public static string CurrentLanguage
  {
    get
    {
      if (null == s_currentLanguage)
      {
        s_currentLanguage = ChooseLanguage();
      }
      return s_currentLanguage;
    }
  }

  protected static string ChooseLanguage()
  {
    string language = LocalizationSettings.DefaultLanguage;

    if (LocalizationSettings.DetectLanguage)
    {
      // pt-PT is the one code told apart by region; every other language by its two letters.
      CultureInfo culture = CultureInfo.CurrentUICulture;
      m_currentLanguageCode = ("pt-PT" == culture.Name) ? culture.Name : culture.TwoLetterISOLanguageName;

      string detected = FullSystemLanguageFromISO639(m_currentLanguageCode).ToString();
      if (Array.IndexOf(LocalizationSettings.AvailableLanguages, detected) >= 0)
      {
        language = detected;
      }
    }

    // Languages written without spaces between words break lines anywhere.
    UseAsiaticWordWrap = ("Chinese" == language || "Japanese" == language || "Thai" == language);
    Debug.Log("Current language: " + language);
    return language;
  }
}
