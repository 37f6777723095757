// Part of the stand-in for the Unity engine: immediate-mode GUI (GUI, GUILayout, skins, styles, Event), recorded for the host by HostGui.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityStandIn;

namespace UnityEngine
{
  /// <summary>
  /// Imitates Unity's immediate-mode GUI without drawing anything: each control call is recorded
  /// with its kind, text, style name, enabled flag and depth instead of being rendered, rects and
  /// layout options are ignored, and a control reports input only when the host has queued an
  /// answer for it, never from the mouse or a touch.
  /// </summary>
  public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

  public enum EventType
  {
    MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6,
    Repaint = 7, Layout = 8, DragUpdated = 9, DragPerform = 10, Ignore = 11, Used = 12,
    ValidateCommand = 13, ExecuteCommand = 14, DragExited = 15, ContextClick = 16
  }

  /// <summary>The GUI event being processed. The host gives one per frame: the first key pressed, else a Repaint.</summary>
  public class Event
  {
    /// <summary>
    /// Outside OnGUI Unity gives null here, while this stub always holds an event (Repaint at
    /// first); and no Layout event is ever sent ahead of the Repaint as Unity does, so code that
    /// acts only on Layout never runs here.
    /// </summary>
    public static Event current { get; set; } = new Event { type = EventType.Repaint };

    public EventType type { get; set; }
    public KeyCode keyCode { get; set; }

    public void Use() { type = EventType.Used; }
  }

  [Serializable]
  public class GUIStyleState
  {
    public Color textColor = Color.black;

    internal GUIStyleState Copy() { return new GUIStyleState { textColor = textColor }; }
  }

  [Serializable]
  public class GUIStyle
  {
    string m_name = string.Empty;
    GUIStyleState m_normal = new GUIStyleState();

    public GUIStyle() { }

    public GUIStyle(GUIStyle other)
    {
      if (other == null) return;
      m_name = other.m_name;
      m_normal = other.normal.Copy();
      alignment = other.alignment;
    }

    public string name { get { return m_name; } set { m_name = value ?? string.Empty; } }
    public GUIStyleState normal { get { return m_normal ?? (m_normal = new GUIStyleState()); } }
    public TextAnchor alignment;

    /// <summary>A style named in code is looked up in the current skin.</summary>
    public static implicit operator GUIStyle(string str) { return GUI.skin.GetStyle(str); }

    public override string ToString() { return "GUIStyle '" + m_name + "'"; }
  }

  /// <summary>A set of styles: the built-in ones and the custom ones, looked up by name (ignoring case).</summary>
  public class GUISkin : ScriptableObject
  {
    GUIStyle m_box = Builtin("box", TextAnchor.UpperCenter);
    GUIStyle m_label = Builtin("label", TextAnchor.UpperLeft);
    GUIStyle m_button = Builtin("button", TextAnchor.MiddleCenter);
    GUIStyle m_textField = Builtin("textfield", TextAnchor.UpperLeft);
    GUIStyle m_toggle = Builtin("toggle", TextAnchor.UpperLeft);
    GUIStyle m_window = Builtin("window", TextAnchor.UpperCenter);
    GUIStyle m_horizontalSlider = Builtin("horizontalslider", TextAnchor.UpperLeft);
    GUIStyle m_verticalScrollbar = Builtin("verticalscrollbar", TextAnchor.UpperLeft);
    GUIStyle[] m_customStyles = new GUIStyle[0];
    [NonSerialized] Dictionary<string, GUIStyle> m_missing;

    static GUIStyle Builtin(string name, TextAnchor anchor)
    {
      GUIStyle s = new GUIStyle { name = name, alignment = anchor };
      s.normal.textColor = new Color(0.9f, 0.9f, 0.9f, 1f);
      return s;
    }

    public GUIStyle box { get { return m_box; } }
    public GUIStyle textField { get { return m_textField; } }
    public GUIStyle[] customStyles { get { return m_customStyles; } set { m_customStyles = value ?? new GUIStyle[0]; } }

    /// <summary>The style of that name; an unknown name gives a blank style of that name (never null).</summary>
    public GUIStyle GetStyle(string styleName)
    {
      string key = styleName ?? string.Empty;
      if (m_customStyles != null)
        foreach (GUIStyle s in m_customStyles)
          if (s != null && string.Equals(s.name, key, StringComparison.OrdinalIgnoreCase)) return s;
      foreach (GUIStyle s in new[] { m_box, m_label, m_button, m_textField, m_toggle, m_window, m_horizontalSlider, m_verticalScrollbar })
        if (s != null && string.Equals(s.name, key, StringComparison.OrdinalIgnoreCase)) return s;
      if (m_missing == null) m_missing = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
      GUIStyle blank;
      if (!m_missing.TryGetValue(key, out blank)) m_missing[key] = blank = new GUIStyle { name = key };
      return blank;
    }
  }

  public sealed class GUILayoutOption
  {
    internal readonly string kind;
    internal readonly float value;
    internal GUILayoutOption(string kind, float value) { this.kind = kind; this.value = value; }
  }

  public static class GUILayoutUtility
  {
    /// <summary>Layout is not computed here: the last rect is empty.</summary>
    public static Rect GetLastRect() { return new Rect(0f, 0f, 0f, 0f); }
  }

  public static class GUI
  {
    static GUISkin s_skin;

    public static Color color = Color.white;
    public static Color contentColor = Color.white;
    public static Matrix4x4 matrix = Matrix4x4.identity;
    public static bool enabled = true;
    public static int depth;
    public static bool changed;

    /// <summary>The skin in use; null (or a destroyed skin) gives the default skin.</summary>
    public static GUISkin skin
    {
      get { return s_skin != null ? s_skin : HostGui.DefaultSkin; }
      set { s_skin = value; }
    }

    /// <summary>
    /// The rect is ignored: no position is kept, and the button answers a queued press matched by
    /// its text rather than a click inside the rect as in Unity.
    /// </summary>
    public static bool Button(Rect position, string text) { return HostGui.Button(text, null); }
    public static bool Button(Rect position, string text, GUIStyle style) { return HostGui.Button(text, style); }

    public static void Label(Rect position, string text) { HostGui.Record("Label", text, null); }
    public static void Label(Rect position, string text, GUIStyle style) { HostGui.Record("Label", text, style); }

    public static void Box(Rect position, string text, GUIStyle style) { HostGui.Record("Box", text, style); }

    /// <summary>
    /// Nothing is drawn: only the texture's name, or an empty text for null, is recorded.
    /// </summary>
    public static void DrawTexture(Rect position, Texture image) { HostGui.Record("Texture", HostGui.NameOf(image), null); }
  }

  public static class GUILayout
  {
    public static bool Button(string text, params GUILayoutOption[] options) { return HostGui.Button(text, null); }
    public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) { return HostGui.Button(text, style); }

    public static void Label(string text, params GUILayoutOption[] options) { HostGui.Record("Label", text, null); }
    public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) { HostGui.Record("Label", text, style); }
    public static void Label(Texture image, params GUILayoutOption[] options) { HostGui.Record("Texture", HostGui.NameOf(image), null); }

    public static bool Toggle(bool value, string text, params GUILayoutOption[] options) { return HostGui.Toggle(value, text); }

    public static string TextField(string text, params GUILayoutOption[] options) { return HostGui.TextField(text); }

    public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
    {
      return HostGui.Slider(value, leftValue, rightValue);
    }

    public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options)
    {
      return HostGui.Toolbar(selected, texts, style);
    }

    // Layout: balanced no-ops ---------------------------------------------------

    public static void BeginArea(Rect screenRect) { }
    /// <summary>
    /// Unity logs errors when layout Begin and End calls do not balance; these check nothing, and
    /// only the overloads taking a style leave an "Area" entry in the record.
    /// </summary>
    public static void BeginArea(Rect screenRect, GUIStyle style) { HostGui.Record("Area", string.Empty, style); }
    public static void EndArea() { }

    public static void BeginHorizontal(params GUILayoutOption[] options) { }
    public static void EndHorizontal() { }

    public static void BeginVertical(params GUILayoutOption[] options) { }
    public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) { HostGui.Record("Area", string.Empty, style); }
    public static void EndVertical() { }

    /// <summary>
    /// The scroll position comes back unchanged, so a scroll view never scrolls here.
    /// </summary>
    public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options) { return scrollPosition; }
    public static void EndScrollView() { }

    public static void FlexibleSpace() { }
    public static void Space(float pixels) { }

    /// <summary>
    /// No control reads these options, so widths and heights change nothing here.
    /// </summary>
    public static GUILayoutOption Width(float width) { return new GUILayoutOption("Width", width); }
    public static GUILayoutOption Height(float height) { return new GUILayoutOption("Height", height); }
    public static GUILayoutOption MinWidth(float minWidth) { return new GUILayoutOption("MinWidth", minWidth); }
  }
}

namespace UnityStandIn
{
  using UnityEngine;

  /// <summary>One control drawn during a GUI pass.</summary>
  public sealed class GuiControl
  {
    public GuiControl(string kind, string text, string style, bool enabled, int depth)
    {
      Kind = kind; Text = text ?? string.Empty; Style = style ?? string.Empty; Enabled = enabled; Depth = depth;
    }

    public string Kind { get; }
    public string Text { get; }
    public string Style { get; }
    public bool Enabled { get; }
    public int Depth { get; }

    public override string ToString()
    {
      StringBuilder sb = new StringBuilder("[").Append(Kind).Append("] ");
      sb.Append(Text.Replace("\r", "\\r").Replace("\n", "\\n"));
      if (Style.Length > 0) sb.Append("  <").Append(Style).Append('>');
      if (!Enabled) sb.Append("  (disabled)");
      if (Depth != 0) sb.Append("  depth ").Append(Depth.ToString(CultureInfo.InvariantCulture));
      return sb.ToString();
    }
  }

  /// <summary>
  /// The host's side of IMGUI: records what each GUI pass (frame) draws, and answers controls with what the
  /// host queued (button presses, toggle flips, toolbar picks by text; text fields and sliders by index).
  /// </summary>
  public static class HostGui
  {
    sealed class Answer
    {
      public char kind;     // 'P' press, 'T' text field, 'S' slider
      public string text;
      public int index;
      public string textValue;
      public float sliderValue;
    }

    static readonly List<Answer> s_queue = new List<Answer>();
    static readonly HashSet<string> s_pressedThisPass = new HashSet<string>(StringComparer.Ordinal);
    static List<GuiControl> s_current = new List<GuiControl>();
    static IReadOnlyList<GuiControl> s_drawn = new GuiControl[0];
    static int s_textFields, s_sliders;
    static GUISkin s_defaultSkin;

    // Host-facing ---------------------------------------------------------------

    /// <summary>The controls of the last completed GUI pass, in drawing order.</summary>
    public static IReadOnlyList<GuiControl> Drawn { get { return s_drawn; } }

    public static IEnumerable<string> Texts { get { foreach (GuiControl c in s_drawn) yield return c.Text; } }

    /// <summary>One line per control of the last pass, e.g. "[Button] Play".</summary>
    public static string Dump()
    {
      StringBuilder sb = new StringBuilder();
      foreach (GuiControl c in s_drawn) sb.Append(c.ToString()).Append('\n');
      return sb.ToString();
    }

    /// <summary>
    /// The first enabled Button drawn with this text returns true once (a Toggle flips, a Toolbar picks that entry).
    /// A control with empty text answers to its style name or to the text of the Label drawn just before it.
    /// </summary>
    public static void Press(string text) { s_queue.Add(new Answer { kind = 'P', text = text ?? string.Empty }); }

    /// <summary>The index-th TextField drawn in a pass (from 0) returns this value.</summary>
    public static void SetText(int index, string value) { s_queue.Add(new Answer { kind = 'T', index = index, textValue = value ?? string.Empty }); }

    /// <summary>The index-th HorizontalSlider drawn in a pass (from 0) returns this value.</summary>
    public static void SetSlider(int index, float value) { s_queue.Add(new Answer { kind = 'S', index = index, sliderValue = value }); }

    public static void ClearQueue() { s_queue.Clear(); }

    public static bool Pending { get { return s_queue.Count > 0; } }

    // Frame loop ----------------------------------------------------------------

    /// <summary>Before the OnGUI calls of a frame: a new pass and the frame's event.</summary>
    internal static void BeginFrame()
    {
      s_current = new List<GuiControl>();
      s_pressedThisPass.Clear();
      s_textFields = s_sliders = 0;
      Event e = new Event { type = EventType.Repaint };
      KeyCode[] keys = HostInput.KeysDownThisFrame();
      if (keys != null && keys.Length > 0)
      {
        e.type = EventType.KeyDown;
        e.keyCode = keys[0];
      }
      Event.current = e;
    }

    /// <summary>Before each script's OnGUI: a fresh GUI state, as Unity gives each OnGUI.</summary>
    internal static void BeginOnGUI()
    {
      GUI.skin = null;
      GUI.matrix = Matrix4x4.identity;
      GUI.color = GUI.contentColor = Color.white;
      GUI.enabled = true;
      GUI.depth = 0;
      GUI.changed = false;
    }

    /// <summary>After the OnGUI calls of a frame: the pass becomes Drawn.</summary>
    internal static void EndFrame()
    {
      s_drawn = s_current.AsReadOnly();
      s_current = new List<GuiControl>();
    }

    internal static void Reset()
    {
      s_queue.Clear();
      s_pressedThisPass.Clear();
      s_current = new List<GuiControl>();
      s_drawn = new GuiControl[0];
      s_textFields = s_sliders = 0;
      s_defaultSkin = null;
      BeginOnGUI();
      Event.current = new Event { type = EventType.Repaint };
    }

    // Controls ------------------------------------------------------------------

    internal static GUISkin DefaultSkin
    {
      get
      {
        if (s_defaultSkin == null) s_defaultSkin = new GUISkin { name = "DefaultSkin" };
        return s_defaultSkin;
      }
    }

    internal static string NameOf(Texture t) { return t != null ? t.name : string.Empty; }

    internal static void Record(string kind, string text, GUIStyle style)
    {
      s_current.Add(new GuiControl(kind, text, style != null ? style.name : string.Empty, GUI.enabled, GUI.depth));
    }

    internal static bool Button(string text, GUIStyle style)
    {
      bool pressed = GUI.enabled && TakePress(text, style) != null;
      Record("Button", text, style);
      if (pressed) GUI.changed = true;
      return pressed;
    }

    internal static bool Toggle(bool value, string text)
    {
      bool flip = GUI.enabled && TakePress(text, null) != null;
      Record("Toggle", text, null);
      if (flip) GUI.changed = true;
      return flip ? !value : value;
    }

    internal static int Toolbar(int selected, string[] texts, GUIStyle style)
    {
      texts = texts ?? new string[0];
      int result = selected;
      if (GUI.enabled)
      {
        foreach (Answer a in s_queue)
        {
          int i = a.kind == 'P' && !s_pressedThisPass.Contains(a.text) ? Array.IndexOf(texts, a.text) : -1;
          if (i < 0) continue;
          s_queue.Remove(a);
          s_pressedThisPass.Add(a.text);
          result = i;
          if (i != selected) GUI.changed = true;
          break;
        }
      }
      Record("Toolbar", string.Join("|", texts), style);
      return result;
    }

    internal static string TextField(string text)
    {
      int index = s_textFields++;
      string result = text ?? string.Empty;
      Answer a = GUI.enabled ? TakeIndexed('T', index) : null;
      if (a != null)
      {
        if (a.textValue != result) GUI.changed = true;
        result = a.textValue;
      }
      Record("TextField", result, null);
      return result;
    }

    internal static float Slider(float value, float left, float right)
    {
      int index = s_sliders++;
      float result = value;
      Answer a = GUI.enabled ? TakeIndexed('S', index) : null;
      if (a != null)
      {
        result = Math.Clamp(a.sliderValue, Math.Min(left, right), Math.Max(left, right));
        if (result != value) GUI.changed = true;
      }
      Record("Slider", result.ToString(CultureInfo.InvariantCulture), null);
      return result;
    }

    /// <summary>The first queued press this control answers to (removed from the queue), else null.</summary>
    static Answer TakePress(string text, GUIStyle style)
    {
      text = text ?? string.Empty;
      string styleName = style != null ? style.name : string.Empty;
      string prevLabel = null;
      if (text.Length == 0 && s_current.Count > 0 && s_current[s_current.Count - 1].Kind == "Label")
        prevLabel = s_current[s_current.Count - 1].Text;
      foreach (Answer a in s_queue)
      {
        if (a.kind != 'P' || s_pressedThisPass.Contains(a.text)) continue;
        bool match = a.text == text
          || (text.Length == 0 && a.text.Length > 0 && (a.text == styleName || a.text == prevLabel));
        if (!match) continue;
        s_queue.Remove(a);
        s_pressedThisPass.Add(a.text);
        return a;
      }
      return null;
    }

    static Answer TakeIndexed(char kind, int index)
    {
      foreach (Answer a in s_queue)
      {
        if (a.kind != kind || a.index != index) continue;
        s_queue.Remove(a);
        return a;
      }
      return null;
    }
  }
}
