using UnityEngine;

[AddComponentMenu("GUI/GUI Item")]
public class GameGUIItem : MonoBehaviour
{
  Renderer m_renderer;
  OnGUIText m_onGUIText;
  
  protected virtual void Awake()
  {
    m_renderer = renderer;
    m_onGUIText = GetComponent<OnGUIText>();
  }
  
  /// <summary>
  /// Keeps the renderer and on-screen text in step with the global GUI flags; text is hidden during
  /// a full-screen fade.
  /// </summary>
  protected virtual void Update()
  {
    if(m_renderer && m_renderer.enabled != GameGUIManager.Visible)
      m_renderer.enabled = GameGUIManager.Visible;
    
    if(m_onGUIText)
      m_onGUIText.Visible = GameGUIManager.Visible && !FullscreenFader.Visible;
    
    // Layer 2 is Unity's Ignore Raycast layer, so items can't be hit while the GUI is
    // non-interactive.
    if(GameGUIManager.Interactive)
    {
      if(gameObject.layer != 0)
        gameObject.layer = 0;
    }
    else
    {
      if(gameObject.layer != 2)
        gameObject.layer = 2;
    }
  }
}
