/*
 * Draws a text label with an optional image centred above or below it, using the visibility, area,
 * alignment and style fields of the base text component.
 */
using UnityEngine;

[AddComponentMenu("GUI/OnGUI Text + Image")]
public class OnGUITextImage : OnGUIText
{
  /// <summary>
  /// The image is drawn only for ABOVE or BELOW; any other value shows the text alone.
  /// </summary>
  public OnGUITextImagePlacement m_placement = OnGUITextImagePlacement.ABOVE;

  // Computed properties -------------------------------------------------------

  public Texture Image { get; set; }
  
  // Messages ------------------------------------------------------------------

  protected override void OnGUI()
  {
    if(!Visible)
      return;

    GUI.matrix = Screenx.AdjustedMatrix;
    GUILayout.BeginArea(m_rect);

    // Together with the trailing flexible space, this centres the content vertically; without it
    // the content sits at the top.
    if(!m_alignToTop)
      GUILayout.FlexibleSpace();
    
    if(m_placement == OnGUITextImagePlacement.ABOVE && Image != null)
    {
      GUILayout.BeginHorizontal();

      // Flexible spaces on both sides centre the image horizontally.
      GUILayout.FlexibleSpace();
      GUILayout.Label(Image);
      GUILayout.FlexibleSpace();

      GUILayout.EndHorizontal();
    }

    GUILayout.Label(Text, m_skin == null ? m_style : m_skin.GetStyle ( m_styleInSkin ));

    if(m_placement == OnGUITextImagePlacement.BELOW && Image != null)
    {
      GUILayout.BeginHorizontal();

      GUILayout.FlexibleSpace();
      GUILayout.Label(Image);
      GUILayout.FlexibleSpace();

      GUILayout.EndHorizontal();
    }

    GUILayout.FlexibleSpace();

    GUILayout.EndArea();
  }
}
