/*
 * Draws a label with immediate-mode GUI every frame while Visible is set. It uses the skin's named
 * style when a skin is set, and m_style otherwise.
 */
using UnityEngine;

[AddComponentMenu("GUI/OnGUI Text")]
public class OnGUIText : MonoBehaviour
{
  public Rect m_rect;

  public GUISkin m_skin = null;
  public string m_styleInSkin = null;

  public bool m_alignToTop = false;
  public GUIStyle m_style = null;

  public Transform m_UITransform;

  // Computed properties -------------------------------------------------------
  public bool Visible { get; set; }
  public string Text { get; set; }

  // Messages ------------------------------------------------------------------
  protected virtual void OnGUI()
  {
    if(!Visible)
      return;

    // With a UI transform, m_rect is placed inside two nested areas derived from that transform.
    // Otherwise m_rect is used directly under a screen-adjusted matrix.
    if (m_UITransform != null) {
      GUI.matrix = Screenx.LocalAdjustedMatrix(m_UITransform);
      GUILayout.BeginArea(Screenx.GroupRect(m_UITransform));
      GUILayout.BeginArea(Screenx.AdjustedRect(m_UITransform, m_rect));

      // Flexible space on both sides centres the label vertically, and leaving out the first one
      // pins it to the top.
      if(!m_alignToTop)
        GUILayout.FlexibleSpace();

      GUILayout.Label(Text, m_skin == null ? m_style : m_skin.GetStyle ( m_styleInSkin ));

      GUILayout.FlexibleSpace();

      GUILayout.EndArea();
      GUILayout.EndArea();
    }
    else
    {
      GUI.matrix = Screenx.AdjustedMatrix;
      GUILayout.BeginArea(m_rect);

      if(!m_alignToTop)
        GUILayout.FlexibleSpace();

      GUILayout.Label(Text, m_skin == null ? m_style : m_skin.GetStyle ( m_styleInSkin ));

      GUILayout.FlexibleSpace();

      GUILayout.EndArea();
    }
  }
}
