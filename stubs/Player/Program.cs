// The start: a console program standing in for the Unity player. It registers the game's start (GameSetup),
// loads the first scene, runs frames and takes typed commands from standard input, one a line:
//   press <text>      press the GUI control drawn with this text (a toggle flips, a toolbar picks that entry;
//                     a control without text answers to its style name or to the label drawn just before it)
//   type <text>       type into the open on-screen keyboard, or into the first text field drawn
//   slider <i> <v>    set the i-th slider drawn (from 0) to v
//   key <KeyCode>     press a key for one frame (e.g. key Escape, key Return)
//   click <x> <y>     tap the screen at pixel x, y (from the bottom left): a touch and the mouse button
//   wait <seconds>    run the game for that long
//   focus <on|off>    the application gains or loses focus
//   show              print the GUI again
//   quit              end
// After each command it runs frames until the GUI has settled and prints what the GUI drew.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityStandIn;

public static class Program
{
  /// <summary>Game time run after each command: long enough for menu fades and the title delay.</summary>
  const float kSettleSeconds = 1.0f;
  const float kSettleStep = 0.25f;
  const float kMaxExtraSeconds = 4.0f;

  public static int Main(string[] args)
  {
    bool quiet = Array.IndexOf(args, "--quiet") >= 0;
    Host.Reset();
    Host.Echo = !quiet;
    GameSetup.Register();
    GameSetup.Start();
    Host.RunSeconds(GameSetup.MenuDelay + kSettleSeconds);
    Print();

    string line;
    while (!Host.HasQuit && (line = Console.ReadLine()) != null)
    {
      line = line.Trim();
      if (line.Length == 0 || line.StartsWith("#")) continue;
      Console.WriteLine("> " + line);
      if (!Run(line)) break;
      if (Host.HasQuit) break;
      Print();
    }

    if (!Host.HasQuit)
    {
      Application.Quit();
      Host.Frame();
    }
    Console.WriteLine("-- the game has quit");
    return 0;
  }

  /// <summary>Runs one command and then frames; false ends the session.</summary>
  static bool Run(string line)
  {
    int space = line.IndexOf(' ');
    string command = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
    string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();

    switch (command)
    {
      case "quit":
      case "exit":
        return false;

      case "press":
        HostGui.Press(rest);
        Settle();
        if (HostGui.Pending)
        {
          Console.WriteLine("!! nothing enabled answered to \"" + rest + "\"");
          HostGui.ClearQueue();
        }
        return true;

      case "type":
        if (DrewKind("TextField")) HostGui.SetText(0, rest);
        else HostInput.SetKeyboardText(rest);
        Settle();
        HostGui.ClearQueue();
        return true;

      case "slider":
        {
          string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
          int index;
          float value;
          if (parts.Length != 2 || !int.TryParse(parts[0], out index) || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
          {
            Console.WriteLine("!! usage: slider <index> <value>");
            return true;
          }
          HostGui.SetSlider(index, value);
          Settle();
          HostGui.ClearQueue();
          return true;
        }

      case "key":
        {
          KeyCode key;
          if (!Enum.TryParse(rest, true, out key))
          {
            Console.WriteLine("!! unknown key " + rest);
            return true;
          }
          HostInput.PressKey(key);
          Settle();
          return true;
        }

      case "click":
      case "tap":
        {
          string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
          float x, y;
          if (parts.Length != 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x) || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
          {
            Console.WriteLine("!! usage: click <x> <y>");
            return true;
          }
          Tap(new Vector2(x, y));
          Settle();
          return true;
        }

      case "wait":
        {
          float seconds;
          if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0f)
          {
            Console.WriteLine("!! usage: wait <seconds>");
            return true;
          }
          Host.RunSeconds(seconds);
          return true;
        }

      case "focus":
        {
          string state = rest.ToLowerInvariant();
          if (state != "on" && state != "off")
          {
            Console.WriteLine("!! usage: focus <on|off>");
            return true;
          }
          Host.Focus(state == "on");
          Settle();
          return true;
        }

      case "show":
        return true;

      default:
        Console.WriteLine("!! unknown command: " + command + " (press, type, slider, key, click, wait, focus, show, quit)");
        return true;
    }
  }

  /// <summary>A finger down and up at the point, as a phone gives it: a touch, and the mouse button it simulates.</summary>
  public static void Tap(Vector2 position)
  {
    HostInput.SetMousePosition(position);
    HostInput.SetMouseButton(0, true);
    HostInput.SetTouches(new Touch(position, TouchPhase.Began));
    Host.Frame();
    HostInput.SetMouseButton(0, false);
    HostInput.SetTouches(new Touch(position, TouchPhase.Ended));
    Host.Frame();
  }

  /// <summary>
  /// Runs the game for kSettleSeconds, then on while the GUI still changes (a scene load, the title's delay,
  /// a menu fade), for at most kMaxExtraSeconds more.
  /// </summary>
  static void Settle()
  {
    Host.RunSeconds(kSettleSeconds);
    string last = HostGui.Dump();
    for (float extra = 0f; extra < kMaxExtraSeconds && !Host.HasQuit; extra += kSettleStep)
    {
      Host.RunSeconds(kSettleStep);
      string now = HostGui.Dump();
      if (now == last && !Transitioning()) break;
      last = now;
    }
  }

  static bool Transitioning()
  {
    return Host.PendingLevel != null || (SystemGUIOpen() && SystemGUI.IsTransitioning);
  }

  static bool DrewKind(string kind)
  {
    foreach (GuiControl c in HostGui.Drawn)
    {
      if (c.Kind == kind) return true;
    }
    return false;
  }

  /// <summary>The scene, the SystemGUI mode and stack, and every control the last GUI pass drew.</summary>
  static void Print()
  {
    Console.WriteLine("== scene: " + Application.loadedLevelName + "   mode: " + (Mode() ?? "(none)") + "   stack: " + Stack());
    string dump = HostGui.Dump();
    Console.Write(dump.Length > 0 ? dump : "(nothing drawn)\n");
  }

  static string Mode()
  {
    return SystemGUIOpen() ? SystemGUI.GetCurrentMode() : null;
  }

  static bool SystemGUIOpen()
  {
    return UnityEngine.Object.FindObjectOfType(typeof(SystemGUI)) != null;
  }

  static string Stack()
  {
    if (!SystemGUIOpen()) return "-";
    string[] states = SystemGUI.ReturnStateStack().ToArray();
    Array.Reverse(states);
    return states.Length > 0 ? "[" + string.Join(" > ", states) + "]" : "[]";
  }
}
