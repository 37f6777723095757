/*
 * Shows hint text on a singleton overlay and places it by sampling the "Subtitle Down" and
 * "Subtitle Up" clips at a chosen point instead of playing them. ShowHint keeps a progress value
 * and a direction, so the overlay only moves forward along the current slide. Close snaps the
 * overlay to the end of the up clip and clears the text.
 */
using UnityEngine;
using System.Collections;

public class HintOverlay : MonoBehaviour
{
  public TextMesh HintText;
  
  private SubtitleDirection m_direction;
  private float m_progress;
  
  private static HintOverlay s_instance;

  void Awake()
  {
    // Only the first instance to wake is registered, and every static method acts on it.
    if(s_instance == null)
      s_instance = this;
  }

  public static void Close()
  {
    // Enabling at full weight, sampling once and then disabling sets the pose a single time
    // without the clip going on to play.
    s_instance.animation["Subtitle Up"].normalizedTime = 1.0f;
    s_instance.animation["Subtitle Up"].weight = 1.0f;
    s_instance.animation["Subtitle Up"].enabled = true;
    s_instance.animation.Sample();
    s_instance.animation["Subtitle Up"].enabled = false;
    s_instance.animation["Subtitle Up"].weight = 0.0f;
    
    s_instance.HintText.text = string.Empty;
  }

  public static void ShowHint( string Text, float Progress, SubtitleDirection Direction)
  {
    s_instance.HintText.text = Text;
    
    switch(Direction)
    {
      case SubtitleDirection.Top:
        // Top takes effect only while sliding up from a nonzero point, and then jumps to 0.
        if(s_instance.m_progress != 0.0f && s_instance.m_direction == SubtitleDirection.Up)
        {
          s_instance.m_progress = 0.0f;
          s_instance.m_direction = SubtitleDirection.Top;
        }
        break;
      case SubtitleDirection.Down:
        // Down only ever raises progress. Example: at 0.6, a request for 0.4 is ignored.
        if(s_instance.m_progress < Progress)
        {
          s_instance.m_progress = Progress;
          s_instance.m_direction = SubtitleDirection.Down;
        }
        break;
      case SubtitleDirection.Bottom:
        if(s_instance.m_progress != 1.0f && s_instance.m_direction == SubtitleDirection.Down)
        {
          s_instance.m_progress = 1.0f;
          s_instance.m_direction = SubtitleDirection.Bottom;
        }
        break;
      case SubtitleDirection.Up:
        if(s_instance.m_progress > Progress)
        {
          s_instance.m_progress = Progress;
          s_instance.m_direction = SubtitleDirection.Up;
        }
        break;
    }
    
    s_instance.animation["Subtitle Down"].normalizedTime = s_instance.m_progress;
    s_instance.animation["Subtitle Down"].weight = 1.0f;
    s_instance.animation["Subtitle Down"].enabled = true;
    s_instance.animation.Sample();
    s_instance.animation["Subtitle Down"].enabled = false;
    s_instance.animation["Subtitle Down"].weight = 0.0f;
  }

  IEnumerator DisplayHint( string Text, float TimeToShow )
  {
    animation.Play("Subtitle Down");
    HintText.text = Text;
  
    float TimeToEnd = Time.time + TimeToShow;
    
    while(Time.time < TimeToEnd)
    {
        if(Application.isLoadingLevel)
          yield break;
        
        yield return 0;
    }
    animation.Play("Subtitle Up");

  }
  
}
