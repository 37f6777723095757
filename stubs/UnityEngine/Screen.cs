// Part of the stand-in for the Unity engine: Screen, Resolution, SystemInfo (a headless machine with no GPU).
namespace UnityEngine
{
  /// <summary>
  /// The game window: 1024x768 windowed unless changed. As in Unity, SetResolution and fullScreen take effect
  /// at the start of the next frame.
  /// </summary>
  public static class Screen
  {
    const int kDefaultWidth = 1024, kDefaultHeight = 768;

    static int s_width = kDefaultWidth, s_height = kDefaultHeight;
    static bool s_fullScreen;
    static int s_nextWidth = kDefaultWidth, s_nextHeight = kDefaultHeight;
    static bool s_nextFullScreen;

    public static int width { get { return s_width; } }
    public static int height { get { return s_height; } }

    public static bool fullScreen
    {
      get { return s_fullScreen; }
      set { s_nextFullScreen = value; }
    }

    public static void SetResolution(int width, int height, bool fullscreen)
    {
      if (width <= 0 || height <= 0) throw new System.ArgumentException("Screen size must be positive.");
      s_nextWidth = width;
      s_nextHeight = height;
      s_nextFullScreen = fullscreen;
    }

    /// <summary>The present mode of the screen.</summary>
    public static Resolution currentResolution
    {
      get { return new Resolution { width = s_width, height = s_height }; }
    }

    /// <summary>The full-screen modes of the (stand-in) display.</summary>
    public static Resolution[] resolutions
    {
      get
      {
        int[,] sizes = { { 800, 600 }, { 1024, 768 }, { 1280, 720 }, { 1280, 800 }, { 1366, 768 }, { 1920, 1080 } };
        Resolution[] list = new Resolution[sizes.GetLength(0)];
        for (int i = 0; i < list.Length; i++) list[i] = new Resolution { width = sizes[i, 0], height = sizes[i, 1] };
        return list;
      }
    }

    public static bool showCursor { get; set; } = true;

    internal static void ApplyPending()
    {
      s_width = s_nextWidth;
      s_height = s_nextHeight;
      s_fullScreen = s_nextFullScreen;
    }

    internal static void Reset()
    {
      s_width = s_nextWidth = kDefaultWidth;
      s_height = s_nextHeight = kDefaultHeight;
      s_fullScreen = s_nextFullScreen = false;
      showCursor = true;
    }
  }

  public struct Resolution
  {
    public int width { get; set; }
    public int height { get; set; }
  }

  public static class SystemInfo
  {
    /// <summary>No GPU here, so image effects (OnRenderImage) are off.</summary>
    public static bool supportsImageEffects { get { return false; } }

    /// <summary>No graphics device: a plain name for the stand-in's null renderer.</summary>
    public static string graphicsDeviceVersion { get { return "Null stand-in renderer"; } }
  }
}
