// Part of the stand-in for the Unity engine: Input, Touch, TouchPhase, KeyCode, TouchScreenKeyboard, and the host's input (UnityStandIn.HostInput).
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
  /// <summary>Input as the host set it for the current frame (see UnityStandIn.HostInput).</summary>
  public static class Input
  {
    /// <summary>Pixels from the bottom left corner of the screen; z is 0.</summary>
    public static Vector3 mousePosition { get { return HostInput.s_mouse; } }

    public static bool GetMouseButton(int button) { return HostInput.Button(HostInput.s_buttons, button); }
    public static bool GetMouseButtonDown(int button) { return GetMouseButton(button) && !HostInput.Button(HostInput.s_prevButtons, button); }
    public static bool GetMouseButtonUp(int button) { return !GetMouseButton(button) && HostInput.Button(HostInput.s_prevButtons, button); }

    /// <summary>True while the key is down (a key the host pressed is down for one frame).</summary>
    public static bool GetKey(KeyCode key)
    {
      if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2) return GetMouseButton(key - KeyCode.Mouse0);
      return HostInput.s_keys.Contains(key);
    }

    public static bool GetKeyDown(KeyCode key)
    {
      if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2) return GetMouseButtonDown(key - KeyCode.Mouse0);
      return HostInput.s_keys.Contains(key) && !HostInput.s_prevKeys.Contains(key);
    }

    public static bool GetKeyUp(KeyCode key)
    {
      if (key >= KeyCode.Mouse0 && key <= KeyCode.Mouse2) return GetMouseButtonUp(key - KeyCode.Mouse0);
      return !HostInput.s_keys.Contains(key) && HostInput.s_prevKeys.Contains(key);
    }

    /// <summary>True in the frame a key or a mouse button went down.</summary>
    public static bool anyKeyDown
    {
      get { return HostInput.KeysDownThisFrame().Length > 0 || GetMouseButtonDown(0) || GetMouseButtonDown(1) || GetMouseButtonDown(2); }
    }

    public static int touchCount { get { return HostInput.s_touches.Length; } }

    /// <summary>A copy of this frame's touches (never null).</summary>
    public static Touch[] touches { get { return (Touch[])HostInput.s_touches.Clone(); } }

    public static Touch GetTouch(int index)
    {
      if (index < 0 || index >= HostInput.s_touches.Length) throw new ArgumentException("Index out of bounds.");
      return HostInput.s_touches[index];
    }
  }

  public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

  public struct Touch
  {
    /// <summary>For the host: a finger at a screen position (pixels from the bottom left) in a phase.</summary>
    public Touch(Vector2 position, TouchPhase phase) { this.position = position; this.phase = phase; }

    public Vector2 position { get; private set; }
    public TouchPhase phase { get; private set; }
  }

  /// <summary>Unity's key codes (with Unity's values), for the keys the game reads and the common others.</summary>
  public enum KeyCode
  {
    None = 0,
    Backspace = 8, Tab = 9, Return = 13, Pause = 19, Escape = 27, Space = 32,
    Quote = 39, Comma = 44, Minus = 45, Period = 46, Slash = 47,
    Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
    Semicolon = 59, Equals = 61, LeftBracket = 91, Backslash = 92, RightBracket = 93, BackQuote = 96,
    A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
    N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
    Delete = 127,
    Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260, Keypad5 = 261, Keypad6 = 262, Keypad7 = 263,
    Keypad8 = 264, Keypad9 = 265, KeypadEnter = 271,
    UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
    F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
    RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308,
    Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
  }

  public enum TouchScreenKeyboardType { Default = 0 }

  /// <summary>
  /// No on-screen keyboard exists here: Open gives a plain object whose text the game reads and writes. The host
  /// types into the open keyboard and submits it through UnityStandIn.HostInput.
  /// </summary>
  public class TouchScreenKeyboard
  {
    internal static TouchScreenKeyboard s_last;
    bool m_active;

    public static bool hideInput { get; set; }

    public static TouchScreenKeyboard Open(string text, TouchScreenKeyboardType keyboardType, bool autocorrection)
    {
      TouchScreenKeyboard k = new TouchScreenKeyboard();
      k.text = text ?? string.Empty;
      k.m_active = true;
      s_last = k;
      return k;
    }

    public string text { get; set; }

    /// <summary>Setting it true opens the keyboard again (and clears done).</summary>
    public bool active
    {
      get { return m_active; }
      set { if (value && !m_active) done = false; m_active = value; }
    }

    /// <summary>True once the host submitted the keyboard.</summary>
    public bool done { get; internal set; }
  }
}

namespace UnityStandIn
{
  using UnityEngine;

  /// <summary>
  /// The host's input. Everything set here is pending and becomes the input of the NEXT frame (BeginFrame,
  /// called by the frame loop); mouse and buttons stay as set until changed.
  /// </summary>
  public static class HostInput
  {
    // Current frame ------------------------------------------------------------------
    internal static Vector3 s_mouse;
    internal static bool[] s_buttons = new bool[3];
    internal static bool[] s_prevButtons = new bool[3];
    internal static List<KeyCode> s_keys = new List<KeyCode>();
    internal static List<KeyCode> s_prevKeys = new List<KeyCode>();
    internal static Touch[] s_touches = new Touch[0];

    // Pending (next frame) -----------------------------------------------------------
    static Vector3 s_nextMouse;
    static readonly bool[] s_nextButtons = new bool[3];
    static readonly List<KeyCode> s_nextPressed = new List<KeyCode>();
    static Touch[] s_nextTouches;
    static string s_nextKeyboardText;
    static bool s_nextKeyboardSubmit;

    internal static bool Button(bool[] buttons, int button) { return button >= 0 && button < buttons.Length && buttons[button]; }

    /// <summary>Mouse position in pixels from the bottom left corner of the screen.</summary>
    public static void SetMousePosition(Vector3 position) { s_nextMouse = new Vector3(position.x, position.y, 0f); }

    /// <summary>Button 0 left, 1 right, 2 middle; held until set up again.</summary>
    public static void SetMouseButton(int button, bool down)
    {
      if (button < 0 || button >= s_nextButtons.Length) throw new ArgumentOutOfRangeException("button");
      s_nextButtons[button] = down;
    }

    /// <summary>The key is down in the next frame only (GetKeyDown there, GetKeyUp in the frame after).</summary>
    public static void PressKey(KeyCode key)
    {
      if (!s_nextPressed.Contains(key)) s_nextPressed.Add(key);
    }

    /// <summary>
    /// The touches of the next frame, in this order. In later frames, unless set again, they go on as a device
    /// would: Began and Moved become Stationary, Ended and Canceled are gone.
    /// </summary>
    public static void SetTouches(params Touch[] touches) { s_nextTouches = touches != null ? (Touch[])touches.Clone() : new Touch[0]; }

    /// <summary>In the next frame, the text of the last opened TouchScreenKeyboard becomes this (as if typed).</summary>
    public static void SetKeyboardText(string text) { s_nextKeyboardText = text ?? string.Empty; }

    /// <summary>In the next frame, the last opened TouchScreenKeyboard is done (submitted) and closes.</summary>
    public static void SubmitKeyboard() { s_nextKeyboardSubmit = true; }

    // Frame loop ---------------------------------------------------------------------

    /// <summary>Start of a frame: the pending state becomes current; Down/Up compare with the previous frame.</summary>
    internal static void BeginFrame()
    {
      Screen.ApplyPending();

      s_mouse = s_nextMouse;
      s_prevButtons = s_buttons;
      s_buttons = (bool[])s_nextButtons.Clone();

      s_prevKeys = s_keys;
      s_keys = new List<KeyCode>(s_nextPressed);
      s_nextPressed.Clear();

      if (s_nextTouches != null)
      {
        s_touches = s_nextTouches;
        s_nextTouches = null;
      }
      else
      {
        List<Touch> next = new List<Touch>();
        foreach (Touch t in s_touches)
        {
          if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) continue;
          next.Add(new Touch(t.position, TouchPhase.Stationary));
        }
        s_touches = next.ToArray();
      }

      TouchScreenKeyboard keyboard = TouchScreenKeyboard.s_last;
      if (keyboard != null && s_nextKeyboardText != null)
      {
        keyboard.text = s_nextKeyboardText;
        s_nextKeyboardText = null;
      }
      if (keyboard != null && s_nextKeyboardSubmit)
      {
        keyboard.done = true;
        keyboard.active = false;
        s_nextKeyboardSubmit = false;
      }
    }

    /// <summary>The keys that went down this frame, in the order the host set them.</summary>
    internal static KeyCode[] KeysDownThisFrame()
    {
      return s_keys.FindAll(k => !s_prevKeys.Contains(k)).ToArray();
    }

    /// <summary>Back to defaults: no input, screen 1024x768 windowed, no keyboard.</summary>
    internal static void Reset()
    {
      s_mouse = s_nextMouse = Vector3.zero;
      s_buttons = new bool[3];
      s_prevButtons = new bool[3];
      Array.Clear(s_nextButtons, 0, s_nextButtons.Length);
      s_keys = new List<KeyCode>();
      s_prevKeys = new List<KeyCode>();
      s_nextPressed.Clear();
      s_touches = new Touch[0];
      s_nextTouches = null;
      s_nextKeyboardText = null;
      s_nextKeyboardSubmit = false;
      TouchScreenKeyboard.s_last = null;
      TouchScreenKeyboard.hideInput = false;
      Screen.Reset();
    }
  }
}
