/*
 * Builds a translation table by pairing each line of the English keys file with the same line of
 * the current language's values file, both read from a Localization folder under the persistent
 * data path. Start first copies each configured language file from streaming assets into that
 * folder, then loads the table, and then moves to the next scene. Get loads the table lazily on
 * first use, and what it returns for a missing key depends on the localization mode. The table is
 * static and shared by all callers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// Accesses a dictionary of translated text keyed by English text.
/// This means there should always be English text to fall back upon.
/// </summary>
public partial class LocalText : MonoBehaviour
{
  protected const string kLocalizationFolder = "Localization";
  protected const string kKeysLanguage = "English";
  protected const string kBlankLanguage = "Blank";
  protected const string kValuesExtension = ".txt";
  /// <summary>
  /// Get returns this only when the mode is neither Off nor Development and the key is absent.
  /// </summary>
  protected const string kMissingKeyString = "<key not found>";
  protected const string kUnknownLanguage = "Unknown";

  protected static string m_currentLanguageCode;
  /// <summary>
  /// Null until LoadText runs; TextDictionary triggers the load on first access.
  /// </summary>
  protected static Dictionary<string, string> m_dictionary;

  [SerializeField]
  protected string m_nextScene;

  // Accepted public access that external objects can use.
  public static string KeysPath
  {
    get { return Path.Combine(LocalizationPath, kKeysLanguage + kValuesExtension); }
  }

  public static string BlankValuesPath
  {
    get { return Path.Combine(LocalizationPath, kBlankLanguage + kValuesExtension); }
  }

  public static string LocalizationPath
  {
    get { return Path.Combine(Application.persistentDataPath, kLocalizationFolder); }
  }

  public static string AndroidOriginPath
  {
    // The folder that CopyDictionariesAsync reads each language file from.
    get { return Path.Combine(Paths.StreamingAssetsPath, kLocalizationFolder); }
  }

  public static bool UseAsiaticWordWrap { get; protected set; }

  protected static Dictionary<string, string> TextDictionary
  {
    // LoadText always leaves a non-null table, even an empty one after a failure, so a failed load
    // is not retried here.
    get { if (null == m_dictionary) { LoadText(); } return m_dictionary; }
  }

  public static void LoadText()
  {
    // The table is replaced first, so any early return leaves it empty rather than stale.
    m_dictionary = new Dictionary<string, string>();

    if (!File.Exists(KeysPath))
    {
      Debug.LogError("No keys file found; dictionary is empty.");
      return;
    }
    
    string valuesFilePath = Path.Combine(LocalizationPath, CurrentLanguage + kValuesExtension);

    if (!File.Exists(valuesFilePath))
    {
      // A missing values file is only logged; opening it below then throws, and the catch reports
      // that.
      Debug.LogError("No values file found for \"" + CurrentLanguage + "\"; dictionary is empty.");
    }

    try
    {
      StreamReader keysReader = new StreamReader(KeysPath);
      StreamReader valuesReader = new StreamReader(valuesFilePath);

      while (keysReader.Peek() > -1 && valuesReader.Peek() > -1)
      {
        string keyLine = Stringx.InterpretEscapeStrings(keysReader.ReadLine());
        string valueLine = Stringx.InterpretEscapeStrings(valuesReader.ReadLine());

        // When an English key repeats, its first translation is kept.
        if (!m_dictionary.ContainsKey(keyLine))
        {
          m_dictionary.Add(keyLine, valueLine);
        }
      }

      // After the loop at least one Peek is -1, so the two differ only when one file still has
      // lines: with 10 keys and 9 values, the keys side still peeks a character.
      if (keysReader.Peek() != valuesReader.Peek())
      {
        Debug.LogError("Key/value mismatch! Dictionary may be incomplete.");
      }
    }
    catch (Exception e)
    {
      Debug.LogError("Couldn't read localized files; dictionary empty: " + e);
    }
  }

  public static string Get(string key)
  {
    // With localization Off, the key itself is returned and no table is loaded.
    if (LocalizationMode.Off == LocalizationSettings.Mode)
    {
      return key;
    }

    if (TextDictionary.ContainsKey(key))
    {
      return TextDictionary[key];
    }
    else if (LocalizationMode.Development == LocalizationSettings.Mode)
    {
      // In Development mode a missing key falls back to the key itself.
      return key;
    }

    return kMissingKeyString;
  }

  /// <summary>
  /// Several codes share one value: the zh variants map to Chinese and bs, hr and sr to
  /// SerboCroatian. Plain pt means Brazilian, and only pt-PT means Portugal. Any other code is
  /// logged and maps to Unknown.
  /// </summary>
  protected static FullSystemLanguage FullSystemLanguageFromISO639(string code)
  {
    switch (code)
    {
      case "af": return FullSystemLanguage.Afrikaans;
      case "ar": return FullSystemLanguage.Arabic;
      case "eu": return FullSystemLanguage.Basque;
      case "be": return FullSystemLanguage.Belarusian;
      case "bg": return FullSystemLanguage.Bulgarian;
      case "ca": return FullSystemLanguage.Catalan;
      case "zh":
      case "zh-Hans":
      case "zh-Hant": return FullSystemLanguage.Chinese;
      case "cs": return FullSystemLanguage.Czech;
      case "da": return FullSystemLanguage.Danish;
      case "nl": return FullSystemLanguage.Dutch;
      case "en": return FullSystemLanguage.English;
      case "et": return FullSystemLanguage.Estonian;
      case "fo": return FullSystemLanguage.Faroese;
      case "fi": return FullSystemLanguage.Finnish;
      case "fr": return FullSystemLanguage.French;
      case "de": return FullSystemLanguage.German;
      case "el": return FullSystemLanguage.Greek;
      case "he": return FullSystemLanguage.Hebrew;
      case "hu": return FullSystemLanguage.Hungarian;
      case "is": return FullSystemLanguage.Icelandic;
      case "id": return FullSystemLanguage.Indonesian;
      case "it": return FullSystemLanguage.Italian;
      case "ja": return FullSystemLanguage.Japanese;
      case "ko": return FullSystemLanguage.Korean;
      case "lv": return FullSystemLanguage.Latvian;
      case "lt": return FullSystemLanguage.Lithuanian;
      case "no": return FullSystemLanguage.Norwegian;
      case "pl": return FullSystemLanguage.Polish;
      case "pt": return FullSystemLanguage.PortugueseBrazil;
      case "pt-PT": return FullSystemLanguage.PortuguesePortugal;
      case "ro": return FullSystemLanguage.Romanian;
      case "ru": return FullSystemLanguage.Russian;
      case "bs":
      case "hr":
      case "sr": return FullSystemLanguage.SerboCroatian;
      case "sk": return FullSystemLanguage.Slovak;
      case "sl": return FullSystemLanguage.Slovenian;
      case "es": return FullSystemLanguage.Spanish;
      case "sv": return FullSystemLanguage.Swedish;
      case "th": return FullSystemLanguage.Thai;
      case "tr": return FullSystemLanguage.Turkish;
      case "uk": return FullSystemLanguage.Ukrainian;
      case "vi": return FullSystemLanguage.Vietnamese;
      default: Debug.Log("Language code unknown: " + code); return FullSystemLanguage.Unknown;
    }
  }

  protected System.Collections.IEnumerator Start()
  {
    // The copy must finish before LoadText reads the folder, and one frame passes before the next
    // scene loads.
    yield return StartCoroutine(CopyDictionariesAsync());
    LoadText();
    yield return null;
    Node.LoadNode(m_nextScene);
  }

  /// <summary>
  /// Any failure stops the copy at that language with yield break, so later languages are not
  /// copied, but Start still goes on to LoadText.
  /// </summary>
  protected System.Collections.IEnumerator CopyDictionariesAsync()
  {
    try
    {
      Directory.CreateDirectory(LocalizationPath);
    }
    catch (Exception e)
    {
      Debug.LogError("Couldn't create Android localization path: " + e);
      yield break;
    }

    foreach (string language in LocalizationSettings.AvailableLanguages)
    {
      string originPath = Path.Combine(AndroidOriginPath, language + kValuesExtension);
      string destinationPath = Path.Combine(LocalizationPath, language + kValuesExtension);

      WWW www = new WWW(originPath);
      // Yields until the read finishes; a non-null error means it failed.
      yield return www;

      if (null != www.error)
      {
        Debug.LogError("Could not read dictionary: " + originPath);
        yield break;
      }

      try
      {
        // Overwrites the destination file each time this runs.
        File.WriteAllText(destinationPath, www.text);
      }
      catch (Exception e)
      {
        Debug.LogError("Could not write dictionary: " + e);
        yield break;
      }
    }

    // Reached only when every configured language was copied.
    Debug.Log("Copied " + LocalizationSettings.AvailableLanguages.Length + " dictionaries");
  }
}
