// Part of the stand-in for the Unity engine: renderers, materials, shaders, textures, meshes and text meshes (data only, nothing is drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
  public class Renderer : Component
  {
    Material m_sharedMaterial;
    Material m_ownMaterial;
    bool m_enabled = true;

    public bool enabled { get { return m_enabled; } set { m_enabled = value; } }

    /// <summary>As Unity: the first read makes this renderer its own copy of the shared material.</summary>
    public Material material
    {
      get
      {
        if (m_ownMaterial != null && m_sharedMaterial == m_ownMaterial) return m_ownMaterial;
        Material copy = m_sharedMaterial != null ? new Material(m_sharedMaterial) : new Material(Shader.Find("Diffuse")) { name = "Default-Diffuse" };
        copy.name = copy.name + " (Instance)";
        m_sharedMaterial = m_ownMaterial = copy;
        return copy;
      }
      set { m_sharedMaterial = m_ownMaterial = value; }
    }

    public Material sharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }

    internal override void AfterCopy() { m_ownMaterial = null; }
  }

  public class MeshRenderer : Renderer { }

  public class SkinnedMeshRenderer : Renderer { }

  public class Shader : Object
  {
    static readonly Dictionary<string, Shader> s_shaders = new Dictionary<string, Shader>();

    Shader() { }
    Shader(string name) { this.name = name; }

    /// <summary>Every name answers: there are no shader files, so each name stands for a supported shader.</summary>
    public static Shader Find(string name)
    {
      // Any name that is not null gives a shader, made once and then kept for that name. Unity's
      // Find gives null for a name that no loaded shader has.
      if (name == null) return null;
      Shader s;
      if (!s_shaders.TryGetValue(name, out s) || s == null) s_shaders[name] = s = new Shader(name);
      return s;
    }

    /// <summary>
    /// This is always true here. Unity answers false when the shader cannot run on the present
    /// graphics hardware.
    /// </summary>
    public bool isSupported { get { return true; } }
  }

  public class Material : Object
  {
    readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
    readonly Dictionary<string, float> m_floats = new Dictionary<string, float>();
    readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
    readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

    Material() { }
    public Material(Shader shader) { this.shader = shader; }

    public Material(Material source)
    {
      name = source.name;
      shader = source.shader;
      foreach (KeyValuePair<string, Color> p in source.m_colors) m_colors[p.Key] = p.Value;
      foreach (KeyValuePair<string, float> p in source.m_floats) m_floats[p.Key] = p.Value;
      foreach (KeyValuePair<string, Texture> p in source.m_textures) m_textures[p.Key] = p.Value;
      foreach (KeyValuePair<string, Vector2> p in source.m_offsets) m_offsets[p.Key] = p.Value;
    }

    public Shader shader { get; set; }

    /// <summary>The "_Color" property; white until set.</summary>
    public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

    /// <summary>The "_MainTex" property.</summary>
    public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

    public void SetColor(string propertyName, Color color) { m_colors[propertyName] = color; }
    public Color GetColor(string propertyName) { Color c; return m_colors.TryGetValue(propertyName, out c) ? c : new Color(1f, 1f, 1f, 1f); }
    public void SetFloat(string propertyName, float value) { m_floats[propertyName] = value; }
    public void SetTexture(string propertyName, Texture texture) { m_textures[propertyName] = texture; }
    public Texture GetTexture(string propertyName) { Texture t; return m_textures.TryGetValue(propertyName, out t) ? t : null; }
    public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }
    public Vector2 GetTextureOffset(string propertyName) { Vector2 v; return m_offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f); }
  }

  public enum TextureFormat { RGB24 = 3, ARGB32 = 5 }

  public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

  public enum FilterMode { Point = 0, Bilinear = 1 }

  /// <summary>A texture is only its size and sampling settings; no pixels reach a screen.</summary>
  public class Texture : Object
  {
    internal int m_width, m_height;

    public int width { get { return m_width; } }
    public int height { get { return m_height; } }
    public TextureWrapMode wrapMode { get; set; }
    public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
    public int anisoLevel { get; set; } = 1;
  }

  public class Texture2D : Texture
  {
    Color[] m_pixels;

    Texture2D() : this(0, 0) { }
    public Texture2D(int width, int height) : this(width, height, TextureFormat.ARGB32, true) { }
    public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }

    public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear)
    {
      // Only the size is kept here: format, mipmap and linear are ignored. Unity stores the
      // texture in the given format, with a mip chain when one is asked for.
      Resize(width, height);
    }

    void Resize(int width, int height)
    {
      m_width = Math.Max(0, width);
      m_height = Math.Max(0, height);
      m_pixels = new Color[m_width * m_height];
    }

    public void SetPixel(int x, int y, Color color)
    {
      // Coordinates outside the texture are dropped here. Unity wraps or clamps them by the
      // texture's wrap mode instead.
      if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color;
    }

    /// <summary>No GPU: the pixels stay where SetPixel put them.</summary>
    public void Apply() { }

    /// <summary>Reads a PNG's size from its IHDR chunk; the pixels are left blank. False for anything that is not a PNG.</summary>
    public bool LoadImage(byte[] data)
    {
      byte[] signature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };
      // Only PNG data is read here, so JPG data gives false. Unity also decodes JPG data.
      if (data == null || data.Length < 24) return false;
      for (int i = 0; i < signature.Length; i++)
        if (data[i] != signature[i]) return false;
      if (data[12] != 'I' || data[13] != 'H' || data[14] != 'D' || data[15] != 'R') return false;
      int w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
      int h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
      if (w <= 0 || h <= 0) return false;
      Resize(w, h);
      return true;
    }
  }

  public class RenderTexture : Texture
  {
    RenderTexture() { }
    RenderTexture(int width, int height) { m_width = width; m_height = height; name = "TempBuffer"; }

    /// <summary>
    /// Every call makes a new texture, and ReleaseTemporary does nothing. Unity keeps released
    /// temporaries in a pool and hands them out again.
    /// </summary>
    public static RenderTexture GetTemporary(int width, int height) { return new RenderTexture(width, height); }

    public static void ReleaseTemporary(RenderTexture temp) { }
  }

  public class Graphics
  {
    /// <summary>No GPU here: nothing is copied.</summary>
    public static void Blit(Texture source, RenderTexture dest, Material mat) { }
  }

  public class Mesh : Object
  {
    Vector3[] m_vertices = new Vector3[0];
    Vector3[] m_normals = new Vector3[0];
    Vector2[] m_uv = new Vector2[0];
    Vector2[] m_uv2 = new Vector2[0];
    int[] m_triangles = new int[0];
    Bounds m_bounds;

    public Mesh() { }

    internal Mesh(Mesh source)
    {
      name = source.name + " Instance";
      m_vertices = source.vertices;
      m_normals = source.normals;
      m_uv = source.uv;
      m_uv2 = source.uv2;
      m_triangles = source.triangles;
      m_bounds = source.m_bounds;
    }

    // As in Unity, the getters hand out copies of the arrays.
    public Vector3[] vertices { get { return (Vector3[])m_vertices.Clone(); } set { m_vertices = Copy(value); } }
    public Vector3[] normals { get { return (Vector3[])m_normals.Clone(); } set { m_normals = Copy(value); } }
    public Vector2[] uv { get { return (Vector2[])m_uv.Clone(); } set { m_uv = Copy(value); } }
    public Vector2[] uv2 { get { return (Vector2[])m_uv2.Clone(); } set { m_uv2 = Copy(value); } }

    /// <summary>As in Unity, assigning triangles also recalculates the bounds; indices outside the vertices are refused.</summary>
    public int[] triangles
    {
      get { return (int[])m_triangles.Clone(); }
      set
      {
        int[] t = Copy(value);
        foreach (int i in t)
        {
          if (i < 0 || i >= m_vertices.Length)
          {
            Debug.LogError("Mesh.triangles is out of bounds: the supplied triangles array has an index outside the vertices.");
            return;
          }
        }
        if (t.Length % 3 != 0)
        {
          Debug.LogError("Mesh.triangles: the array length must be a multiple of 3.");
          return;
        }
        m_triangles = t;
        RecalculateBounds();
      }
    }

    public Bounds bounds { get { return m_bounds; } }

    public void RecalculateBounds()
    {
      if (m_vertices.Length == 0) { m_bounds = new Bounds(); return; }
      Vector3 min = m_vertices[0], max = m_vertices[0];
      foreach (Vector3 v in m_vertices)
      {
        min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
        max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
      }
      m_bounds = new Bounds((min + max) * 0.5f, max - min);
    }

    public void Clear(bool keepVertexLayout)
    {
      m_vertices = new Vector3[0];
      m_normals = new Vector3[0];
      m_uv = new Vector2[0];
      m_uv2 = new Vector2[0];
      m_triangles = new int[0];
      m_bounds = new Bounds();
    }

    static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }
  }

  public class MeshFilter : Component
  {
    Mesh m_sharedMesh;
    Mesh m_ownMesh;

    /// <summary>As Unity: the first read makes this filter its own copy of the shared mesh (a new empty mesh if none).</summary>
    public Mesh mesh
    {
      get
      {
        if (m_ownMesh != null && m_sharedMesh == m_ownMesh) return m_ownMesh;
        Mesh copy = m_sharedMesh != null ? new Mesh(m_sharedMesh) : new Mesh();
        m_sharedMesh = m_ownMesh = copy;
        return copy;
      }
      set { m_sharedMesh = m_ownMesh = value; }
    }

    public Mesh sharedMesh { get { return m_sharedMesh; } set { m_sharedMesh = value; } }

    internal override void AfterCopy() { m_ownMesh = null; }
  }

  public class TextMesh : Component
  {
    string m_text = string.Empty;

    public string text { get { return m_text; } set { m_text = value; } }
  }
}
