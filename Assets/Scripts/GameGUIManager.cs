using UnityEngine;

public static class GameGUIManager
{
  private static bool sInteractive = true;
  private static bool sVisible = true;

  /// <summary>
  /// Hiding the GUI also makes it non-interactive, and making it interactive makes it visible, so
  /// it is never interactive while hidden.
  /// </summary>
  public static bool Visible
  {
    get { return sVisible; }
    set
    {
      sVisible = value;

      if( !value )
        Interactive = false;
    }
  }

  public static bool Interactive
  {
    get { return sInteractive; }
    set
    {
      sInteractive = value;

      if( value )
        Visible = true;
    }
  }

  /// <summary>
  /// Writes the fields directly, skipping the coupling in the setters.
  /// </summary>
  public static void Reset()
  {
    sInteractive = true;
    sVisible = true;
  }
}
