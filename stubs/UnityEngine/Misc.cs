// Part of the stand-in for the Unity engine: GUIText, WWW (local files only), the Android Java bridge (no Java VM: calls are printed) and NetworkReachability.
using System;
using System.IO;
using System.Text;

namespace UnityEngine
{
  public class GUIElement : Behaviour { }

  public class GUIText : GUIElement
  {
    string m_text = string.Empty;

    public string text { get { return m_text; } set { m_text = value; } }
  }

  public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

  /// <summary>
  /// A download answered at once: "file://" URLs and plain paths are read from disk (error set if the file
  /// is missing); any other scheme answers an error, as there is no network in this stand-in.
  /// </summary>
  public sealed class WWW : IDisposable
  {
    readonly byte[] m_bytes = new byte[0];
    readonly string m_error;

    public WWW(string url)
    {
      try
      {
        string path = url;
        if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
        {
          Uri uri;
          path = Uri.TryCreate(url, UriKind.Absolute, out uri) ? uri.LocalPath : url.Substring("file://".Length);
        }
        else if (url == null || url.Contains("://"))
        {
          m_error = "no network in this stand-in";
          return;
        }
        if (!File.Exists(path)) { m_error = "Couldn't open file " + path; return; }
        m_bytes = File.ReadAllBytes(path);
      }
      catch (Exception e)
      {
        m_error = e.Message;
      }
    }

    /// <summary>Null when the file was read.</summary>
    public string error { get { return m_error; } }

    public string text
    {
      get
      {
        using (StreamReader reader = new StreamReader(new MemoryStream(m_bytes), Encoding.UTF8, true))
          return reader.ReadToEnd();
      }
    }

    public void Dispose() { }
  }

  /// <summary>No Java VM here: every call is printed ("[AndroidJava] class.method(args)") and answers the default value.</summary>
  public class AndroidJavaObject : IDisposable
  {
    internal readonly string m_className;

    internal AndroidJavaObject(string className) { m_className = className; }

    public void CallStatic(string methodName, params object[] args) { Print(methodName, args); }

    public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
    {
      Print(methodName, args);
      return default(ReturnType);
    }

    public FieldType GetStatic<FieldType>(string fieldName)
    {
      Print(fieldName, null);
      return default(FieldType);
    }

    public void Dispose() { }

    void Print(string member, object[] args)
    {
      Debug.Log("[AndroidJava] " + m_className + "." + member + "(" + Format(args) + ")");
    }

    static string Format(object[] args)
    {
      if (args == null) return string.Empty;
      StringBuilder sb = new StringBuilder();
      for (int i = 0; i < args.Length; i++)
      {
        if (i > 0) sb.Append(", ");
        object a = args[i];
        if (a == null) sb.Append("null");
        else if (a is string) sb.Append('"').Append((string)a).Append('"');
        else if (a is Array) sb.Append('[').Append(Format(ToObjects((Array)a))).Append(']');
        else sb.Append(Convert.ToString(a, System.Globalization.CultureInfo.InvariantCulture));
      }
      return sb.ToString();
    }

    static object[] ToObjects(Array a)
    {
      object[] o = new object[a.Length];
      a.CopyTo(o, 0);
      return o;
    }
  }

  public class AndroidJavaClass : AndroidJavaObject
  {
    public AndroidJavaClass(string className) : base(className) { }
  }
}
