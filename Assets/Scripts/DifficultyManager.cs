/*
 * Holds the difficulty and option settings for the active profile behind static properties, most
 * of which read or write one shared instance set by the first Awake. The range-checked setters
 * fall back to the authored default on out-of-range input and notify the registered
 * IDifficultyListener objects. The profile system saves the settings through SaveToStrings as
 * Key=value lines and restores them with LoadFromStrings, which resets to defaults first.
 * ProfileReset and the SetDefault, SetAdvanced and SetCustom presets rewrite the same fields, and
 * GetDifficulty classifies the current values by comparing them with the presets.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

public class DifficultyManager : MonoBehaviour, IProfileDependent, IProfileData
{
    /// <summary>
    /// This is the name of the file whose presence in the streaming assets folder makes s_isLORVOZA
    /// return true.
    /// </summary>
    private const string bfgtoggle = "gogiibfg.inc";

    #region Singleton

    /// <summary>
    /// Every static property except the file check dereferences this field, so none of them may be
    /// used before an instance has run Awake.
    /// </summary>
    private static DifficultyManager s_instance;
    #endregion

    #region Listeners

    /// <summary>
    /// The list is static, so a listener stays registered until RemoveListener is called,
    /// independent of any one instance.
    /// </summary>
    private static List<IDifficultyListener> m_listeners = new List<IDifficultyListener>();

    public static void RegisterListener(IDifficultyListener listener)
    {
        foreach (IDifficultyListener existing in m_listeners)
        {
            // The object casts force a reference comparison, so a listener type's own == overload
            // is not used.
            if ((object)existing == (object)listener)
            {
                Debug.LogWarning("Difficulty listener already registered!");
                return;
            }
        }

        m_listeners.Add(listener);
    }

    public static void RemoveListener(IDifficultyListener listener)
    {
        m_listeners.Remove(listener);
    }

    private void FireDifficultyChanged()
    {
        // Listeners must not register or remove themselves inside DifficultyChanged, because this
        // foreach runs over the live list.
        foreach (IDifficultyListener listener in m_listeners)
        {
            listener.DifficultyChanged();
        }
    }
    #endregion

    #region Static Functions

    /// <summary>
    /// Reads only whether the toggle file exists; the setter writes m_isLORVOZA, which this getter
    /// never reads.
    /// </summary>
    public static bool s_isLORVOZA
    {
        get
        {
            // Backslashes are turned into forward slashes so the combined path uses one separator
            // style.
            if (File.Exists((Paths.StreamingAssetsPath + Path.DirectorySeparatorChar + bfgtoggle).Replace("\\", "/")))
            {
                return true;
            }
            return false;
        }
        set
        {
            s_instance.m_isLORVOZA = value;
        }
    }

    public static Vector2 s_glintRange
    {
        get
        {
            return new Vector2(s_instance.m_glintMin, s_instance.m_glintMax);
       }
    }
    public static float s_glintDelay
    {
        get
        {
            return s_instance.m_glintDelay;
        }

        set
        {
            // Out-of-range values are replaced by the default, not clamped: with min 1, max 5 and
            // default 3, setting 7 stores 3. Listeners are notified either way, and s_hintRecharge
            // and s_minigameTime follow the same rule.
            if (s_instance.m_glintMin <= value && value <= s_instance.m_glintMax)
            {
                s_instance.m_glintDelay = value;
            }
            else
            {
                s_instance.m_glintDelay = s_instance.m_glintDefault;
            }

            s_instance.FireDifficultyChanged();
        }
    }

    public static Vector2 s_hintRange
    {
        get
        {
            return new Vector2(s_instance.m_hintMin, s_instance.m_hintMax);
        }
    }
    public static float s_hintRecharge
    {
        get
        {
            return s_instance.m_hintRecharge;
        }

        set
        {
            if (s_instance.m_hintMin <= value && value <= s_instance.m_hintMax)
            {
                s_instance.m_hintRecharge = value;
            }
            else
            {
                s_instance.m_hintRecharge = s_instance.m_hintDefault;
            }

            s_instance.FireDifficultyChanged();
        }
    }

    public static Vector2 s_minigameRange
    {
        get
        {
            return new Vector2(s_instance.m_minigameMin, s_instance.m_minigameMax);
        }
    }
    public static float s_minigameTime
    {
        get
        {
            return s_instance.m_minigameTime;
        }

        set
        {
            if (s_instance.m_minigameMin <= value && value <= s_instance.m_minigameMax)
            {
                s_instance.m_minigameTime = value;
            }
            else
            {
                s_instance.m_minigameTime = s_instance.m_minigameDefault;
            }

            s_instance.FireDifficultyChanged();
        }
    }

    /// <summary>
    /// Unlike the range-checked settings, this setter and the other plain setters below do not
    /// notify listeners.
    /// </summary>
    public static bool s_textClues
    {
        get
        {
            return s_instance.m_textClues;
        }

        set
        {
            s_instance.m_textClues = value;
        }
    }

    private static int s_fakeRandom;
    public static SubtitledAudio s_altSubtitle
    {
        get
        {
            // hack fix, numbers aren't quite random enough, 
            // especially with so few options in the list
            if (s_fakeRandom > 100)
            {
                s_fakeRandom = 0;
            }
            // The counter steps by 1 or 2 (the int overload of Random.Range excludes 3) and wraps
            // to 0 once it passes 100. With three subtitles, any step lands on a different index
            // except just after the wrap. m_altSubtitles needs at least one entry, or the modulo
            // divides by zero.
            s_fakeRandom += Random.Range(1, 3);

            return s_instance.m_altSubtitles[s_fakeRandom % s_instance.m_altSubtitles.Length];
        }
    }

    public static bool s_customCursor
    {
        get
        {
            return s_instance.m_customCursor;
        }

        set
        {
            s_instance.m_customCursor = value;
        }
    }

    public static bool s_tutorialsEnabled
    {
        get
        {
            return s_instance.m_tutorialsEnabled;
        }

        set
        {
            s_instance.m_tutorialsEnabled = value;
        }
    }

    public static float s_quality
    {
        get
        {
            return s_instance.m_quality;
        }

        set
        {
            // clamp it
            if (value <= 0.0f)
            {
                s_instance.m_quality = 0.0f;
            }
            else if (value >= 1.0f)
            {
                s_instance.m_quality = 1.0f;
            }
            else
            {
                s_instance.m_quality = value;
            }

            // tell particle systems
            ParticleQualityController[] controllers = FindObjectsOfType(typeof(ParticleQualityController)) as ParticleQualityController[];
            // FindObjectsOfType returns only active controllers. Each one rescales from its stored
            // authored rates, so repeated quality changes do not compound.
            foreach (ParticleQualityController controler in controllers)
            {
                controler.SetQuality();
            }
        }
    }

    public static bool s_unlockedExtras
    {
        get
        {
            return s_instance.m_unlockedExtras;
        }

        set
        {
            s_instance.m_unlockedExtras = value;
        }
    }

    /// <summary>
    /// The value is stored as given with no range check. It is -1 after loading a profile that
    /// lacks the key.
    /// </summary>
    public static int s_stratIndex
    {
        get
        {
            return s_instance.m_stratIndex;
        }

        set
        {
            s_instance.m_stratIndex = value;
        }
    }
    #endregion

    #region IProfileData

    public string FileName
    {
        get
        {
            return "difficulty";
        }
    }

    public const string tutorialsEnabled = "TutorialsEnabled";

    public const string textClues = "TextCluesEnabled";

    public const string glintDelay = "GlintDelay";

    public const string hintRecharge = "HintRecharge";

    public const string minigameTime = "MinigameTime";

    public const string customCursor = "CustomCursor";

    public const string unlockedExtras = "UnlockedExtras";

    public const string stratIndex = "StratIndex";

    public string[] SaveToStrings()
    {
        // Eight lines are written in a fixed order. s_quality and m_isLORVOZA are not written, so
        // the profile does not keep them.
        string[] strings = new string[8];

        // bool.ToString gives True or False, which bool.TryParse reads back regardless of case.
        // Floats use the invariant culture so the decimal point does not depend on the locale.
        strings[0] = tutorialsEnabled + '=' + m_tutorialsEnabled.ToString(CultureInfo.InvariantCulture);

        strings[1] = textClues + '=' + m_textClues.ToString(CultureInfo.InvariantCulture);

        strings[2] = glintDelay + '=' + m_glintDelay.ToString(CultureInfo.InvariantCulture);

        strings[3] = hintRecharge + '=' + m_hintRecharge.ToString(CultureInfo.InvariantCulture);

        strings[4] = minigameTime + '=' + m_minigameTime.ToString(CultureInfo.InvariantCulture);

        strings[5] = customCursor + '=' + m_customCursor.ToString(CultureInfo.InvariantCulture);

        strings[6] = unlockedExtras + '=' + m_unlockedExtras.ToString(CultureInfo.InvariantCulture);

        strings[7] = stratIndex + '=' + m_stratIndex.ToString(CultureInfo.InvariantCulture);

        return strings;
    }

    public void LoadFromStrings(string[] strings)
    {
        // default the values first to make sure that all values are set
        InitDefaults();
        // Keys missing from the file keep these values: custom cursor on and strat index -1,
        // whatever the authored cursor default is.
        s_customCursor = true;
        s_stratIndex = -1;

        for (int i = 0; i < strings.Length; ++i)
        {
            string[] split = strings[i].Split('=');

            // A line must split into exactly two parts, so a value containing '=' is skipped with
            // a warning. Unknown keys fall through the switch and are ignored.
            if (split.Length != 2)
            {
                Debug.LogWarning("Invalid line in difficulty: " + strings[i]);
                continue;
            }

            switch (split[0])
            {
                case tutorialsEnabled:
                    bool tutorialsEnabledTemp;
                    // A value that fails to parse leaves the default set above.
                    if (bool.TryParse(split[1], out tutorialsEnabledTemp))
                    {
                        s_tutorialsEnabled = tutorialsEnabledTemp;
                    }
                    break;
                case textClues:
                    bool textCluesTemp;
                    if (bool.TryParse(split[1], out textCluesTemp))
                    {
                        s_textClues = textCluesTemp;
                    }
                    break;
                case glintDelay:
                    float glintDelayTemp;
                    if (float.TryParse(split[1], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out glintDelayTemp))
                    {
                        // Float keys go through the static setters, so a stored value outside the
                        // current min/max range loads as the default. Each successful parse fires
                        // DifficultyChanged.
                        s_glintDelay = glintDelayTemp;
                    }

                    break;
                case hintRecharge:
                    float hintRechargeTemp;
                    if (float.TryParse(split[1], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out hintRechargeTemp))
                    {
                        s_hintRecharge = hintRechargeTemp;
                    }

                    break;
                case minigameTime:
                    float minigameTimeTemp;
                    if (float.TryParse(split[1], System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out minigameTimeTemp))
                    {
                        s_minigameTime = minigameTimeTemp;
                    }

                    break;
                case customCursor:
                    bool customCursorTemp = true;
                    if (bool.TryParse(split[1], out customCursorTemp))
                    {
                        s_customCursor = customCursorTemp;
                        CursorController.ResetCursor();
                        CursorController.Visible = true;
                    }

                    // ResetHardCursor runs whether or not the value parsed, and any exception from
                    // it is only logged so loading continues with the next line.
                    try
                    {
                        CursorController.ResetHardCursor();
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log("Caught the HWC  exception: " + e);
                    }
                    
                    break;
                case unlockedExtras:
                    bool unlockedExtrasTemp = false;
                    if (bool.TryParse(split[1], out unlockedExtrasTemp))
                    {
                        s_unlockedExtras = unlockedExtrasTemp;
                    }

                    break;
                case stratIndex:
                    int stratIndexTemp = -1;
                    if (int.TryParse(split[1], out stratIndexTemp))
                    {
                        s_stratIndex = stratIndexTemp;
                    }

                    break;
            }
        }
    }
    #endregion

    #region IProfileDependent

    public void ProfileReset()
    {
        // Only the preset fields and the extras flag are reset here; the strat index and quality
        // keep their values.
        s_instance.InitDefaults();
        s_unlockedExtras = false;
    }

    #endregion

    #region Difficulty Setting

    public static void SetDefault()
    {
        s_instance.InitDefaults();
        s_instance.FireDifficultyChanged();
    }

    public static void SetAdvanced()
    {
        s_instance.InitAdvanced();
        s_instance.FireDifficultyChanged();
    }

    public static void SetCustom()
    {
        s_instance.InitAdvanced();
        // Custom starts from the advanced preset and lowers the glint delay by 0.1 through the
        // setter, which notifies listeners. For example, an advanced value of 2 with a minimum of
        // 1 gives 1.9. If the result falls below m_glintMin, the default is stored instead.
        s_glintDelay -= 0.1f;
    }

    public static DifficultyType GetDifficulty()
    {
        // These are exact float comparisons against the presets. Casual is checked first, so if
        // both presets hold equal values the result is Casual. The custom cursor flag is not
        // compared.
        if (s_instance.IsDefault())
        {
            return DifficultyType.Casual;
        }
        else if (s_instance.IsAdvanced())
        {
            return DifficultyType.Advanced;
        }
        return DifficultyType.Custom;
    }

    #endregion

    #region Unity Functions

    protected void Awake()
    {
        // Only the first instance becomes s_instance, but every instance still initialises itself
        // and registers with UserProfile and ProfileManager.
        if (s_instance == null)
        {
            s_instance = this;
        }

        InitDefaults();
        m_customCursor = m_customCursorDefault;

        UserProfile.RegisterData(this);
        ProfileManager.RegisterDependent(this);
    }

    private void InitDefaults()
    {
        // m_quality, m_unlockedExtras and m_stratIndex belong to neither preset.
        m_tutorialsEnabled = m_tutorialsEnabledDefault;
        m_textClues = m_textCluesDefault;
        m_glintDelay = m_glintDefault;
        m_hintRecharge = m_hintDefault;
        m_minigameTime = m_minigameDefault;
        m_customCursor = m_customCursorDefault;
    }

    /// <summary>
    /// Unlike InitDefaults, this leaves m_customCursor unchanged.
    /// </summary>
    private void InitAdvanced()
    {
        m_tutorialsEnabled = m_tutorialsEnabledAdvanced;
        m_textClues = m_textCluesAdvanced;
        m_glintDelay = m_glintAdvanced;
        m_hintRecharge = m_hintAdvanced;
        m_minigameTime = m_minigameAdvanced;
    }

    private bool IsDefault()
    {
        if (m_tutorialsEnabled == m_tutorialsEnabledDefault &&
            m_textClues == m_textCluesDefault &&
            m_glintDelay == m_glintDefault &&
            m_hintRecharge == m_hintDefault &&
            m_minigameTime == m_minigameDefault)
        {
            return true;
        }

        return false;
    }

    private bool IsAdvanced()
    {
        if (m_tutorialsEnabled == m_tutorialsEnabledAdvanced &&
            m_textClues == m_textCluesAdvanced &&
            m_glintDelay == m_glintAdvanced &&
            m_hintRecharge == m_hintAdvanced &&
            m_minigameTime == m_minigameAdvanced)
        {
            return true;
        }

        return false;
    }


    #endregion

    #region Public Members
    public bool m_isLORVOZA;

    /// <summary>
    /// These are the authored bounds, default and advanced preset for the glint delay; the hint and
    /// minigame groups below follow the same pattern.
    /// </summary>
    public float m_glintMin;
    public float m_glintMax;
    public float m_glintDefault;
    public float m_glintAdvanced;
    protected float m_glintDelay;

    public float m_hintMin;
    public float m_hintMax;
    public float m_hintDefault;
    public float m_hintAdvanced;
    protected float m_hintRecharge;

    public float m_minigameMin;
    public float m_minigameMax;
    public float m_minigameDefault;
    public float m_minigameAdvanced;
    protected float m_minigameTime;

    public bool m_textCluesDefault;
    public bool m_textCluesAdvanced;
    public SubtitledAudio[] m_altSubtitles;
    protected bool m_textClues;

    public bool m_customCursorDefault;
    public bool m_customCursorAdvanced;
    protected bool m_customCursor;

    public bool m_tutorialsEnabledDefault;
    public bool m_tutorialsEnabledAdvanced;
    protected bool m_tutorialsEnabled;

    /// <summary>
    /// The field starts at 0 and is kept within 0 to 1 by the s_quality setter.
    /// </summary>
    protected float m_quality;

    protected bool m_unlockedExtras;

    protected int m_stratIndex;
    #endregion
}
