/*
 * Fades a full-screen renderer's material colour in or out through a scene singleton. Static
 * methods start each fade as a coroutine on that instance. Every fade takes a new id from a shared
 * counter and quits once a later fade has taken a newer one, so the latest request wins. The
 * renderer stays disabled while idle and after any fade that ends at zero alpha.
 */
using UnityEngine;

using System.Collections;

[AddComponentMenu("")] // Hide in menu
[RequireComponent(typeof(MeshRenderer))]
public class FullscreenFader : MonoBehaviour
{
  // Data ----------------------------------------------------------------------
  
  public const float s_blackFadingTime = 0.4f;
  public const float s_whiteFadingTime = 0.4f;
  
  protected static FullscreenFader s_instance;

  /// <summary>
  /// Every Fade increments this counter, and a running fade compares its own id against it to tell
  /// whether it has been superseded.
  /// </summary>
  protected int m_currentCoroutineId;

  // Properties ----------------------------------------------------------------

  public static bool Visible
  {
    get
    {
      if(s_instance == null)
      {
        Debug.LogError("FullscreenFader has no instance.");
        return false;
      }
      return s_instance.renderer.enabled;
    }
  }

  // Methods -------------------------------------------------------------------

  public static Coroutine FadeToBlack()
  {
    if(s_instance == null)
    {
      Debug.LogError( "FullscreenFader has no instance." );
      return null;
    }
    return s_instance.StartCoroutine( s_instance.Fade( 1.0f, s_blackFadingTime, Color.black ) );
  }

  public static Coroutine FadeFromBlack()
  {
    if(s_instance == null)
    {
      Debug.LogError( "FullscreenFader has no instance." );
      return null;
    }
    return s_instance.StartCoroutine( s_instance.Fade( 0.0f, s_blackFadingTime, Color.black ) );
  }

  public static Coroutine FadeToWhite()
  {
    if(s_instance == null)
    {
      Debug.LogError( "FullscreenFader has no instance." );
      return null;
    }
    return s_instance.StartCoroutine( s_instance.Fade( 1.0f, s_whiteFadingTime, Color.white ) );
  }

  public static Coroutine FadeFromWhite()
  {
    if(s_instance == null)
    {
      Debug.LogError( "FullscreenFader has no instance." );
      return null;
    }
    // This fade always lasts a fixed one second.
    return s_instance.StartCoroutine( s_instance.Fade( 0.0f, 1.0f, Color.white ) );
  }

  public static Coroutine FadeCustom( float endAlpha, float duration, Color colour )
  {
    if(s_instance == null)
    {
      Debug.LogError( "FullscreenFader has no instance." );
      return null;
    }
    return s_instance.StartCoroutine( s_instance.Fade( endAlpha, duration, colour ) );
  }

  protected int GetNewCoroutineID()
  {
    return ++m_currentCoroutineId;
  }

  protected int CurrentCoroutineID
  {
    get{ return m_currentCoroutineId; }
  }

  // Messages ------------------------------------------------------------------

  protected void Awake()
  {
    if(s_instance != null)
      Debug.LogWarning("Multiple instances of FullscreenFader.");
    else
    {
      s_instance = this;
      // Keeps the material alive across level loads.
      DontDestroyOnLoad(renderer.material);
      renderer.material.color = Color.clear;
      renderer.enabled = false;
    }
  }

  protected IEnumerator Fade( float destAlpha, float overTime, Color destColour )
  {
    int id = GetNewCoroutineID();

    renderer.enabled = true;
    
    Color startColor = renderer.material.color;
    Color endColor = destColour;
    
    // Starting from fully transparent, the fade takes the target hue with zero alpha, so only
    // opacity changes instead of also blending from the old colour.
    if( startColor.a == 0 )
    {
      startColor = endColor;
      startColor.a = 0;
    }
    endColor.a = destAlpha;
    
    float timer = 0.0f;
    
    while( timer < overTime )
    {
      // SmoothStep eases both the start and the end of the fade.
      renderer.material.color = Color.Lerp( startColor, endColor, Mathf.SmoothStep( 0, 1, timer / overTime ) );
      
      yield return 1;

      // Checked after the yield, so a Fade started in the meantime ends this one before it writes
      // the colour again.
      if(id != CurrentCoroutineID)
        yield break;

      timer += Time.smoothDeltaTime;
    }
    
    // Snaps to the exact end colour, because the loop exits before the timer reaches overTime.
    renderer.material.color = endColor;
    
    if( destAlpha == 0 )
      renderer.enabled = false;
  }
}
