// Part of the stand-in for the Unity engine: text assets read from Assets/Resources, and the Resources loader.
using System;
using System.Collections.Generic;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
  public class TextAsset : Object
  {
    byte[] m_bytes = new byte[0];

    public TextAsset() { }

    public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? string.Empty); }

    internal TextAsset(string name, byte[] bytes) { this.name = name; m_bytes = bytes; }

    public string text
    {
      get
      {
        int skip = m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF ? 3 : 0;
        return System.Text.Encoding.UTF8.GetString(m_bytes, skip, m_bytes.Length - skip);
      }
    }
  }

  public static class Resources
  {
    static readonly string[] kTextExtensions = { ".txt", ".xml", ".bytes", ".json", ".csv" };

    static string Folder { get { return Path.Combine(Application.dataPath, "Resources"); } }

    public static Object Load(string path) { return Load(path, typeof(Object)); }

    public static Object Load(string path, Type systemTypeInstance)
    {
      Object asset = AsType(Host.FindAsset(path), systemTypeInstance);
      if (asset != null) return asset;
      if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
        foreach (string ext in kTextExtensions)
        {
          // Each call reads the file again and gives a new TextAsset. Unity gives back the same
          // loaded asset when one path is loaded again.
          string file = Path.Combine(Folder, path + ext);
          if (File.Exists(file)) return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
        }
      return null;
    }

    public static Object[] LoadAll(string path, Type systemTypeInstance)
    {
      List<Object> found = new List<Object>();
      foreach (Object asset in Host.FindAssets(path))
      {
        Object typed = AsType(asset, systemTypeInstance);
        if (typed != null) found.Add(typed);
      }
      string dir = Path.Combine(Folder, path);
      if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
      {
        string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
        Array.Sort(files, StringComparer.Ordinal);
        foreach (string file in files)
          if (Array.IndexOf(kTextExtensions, Path.GetExtension(file)) >= 0)
            found.Add(new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
      }
      return Object.TypedArray(found, systemTypeInstance);
    }

    /// <summary>The asset as the type asked for: a prefab answers a component type by its component.</summary>
    static Object AsType(Object asset, Type type)
    {
      if (asset is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
      return asset != null && type.IsInstanceOfType(asset) ? asset : null;
    }
  }
}
