/*
 * Fades an interaction icon's material alpha toward a target set by Show or Hide, and destroys the
 * icon's parent object once a hide has faded out. When DifficultyManager.s_customCursor is set,
 * fading is skipped: showing jumps to full alpha and hiding destroys at once. Otherwise, a pulsing
 * animation on the renderer or its parent is stopped during premultiplied fades and played
 * whenever no fade is running.
 */
using UnityEngine;

[AddComponentMenu("")] // Hide in menu
public class InteractIcon : MonoBehaviour
{
  protected float m_targetAlpha;
  protected float m_currentAlpha;

  protected bool m_fadeIn = false;
  protected bool m_fadeOut = false;

  /// <summary>
  /// Set in Start from the shader name. Premultiplied shaders carry alpha in the RGB channels and
  /// keep the alpha channel at zero.
  /// </summary>
  protected bool m_premultiplied = false;

  public float m_fadeInTime = 0.1f;
  public float m_fadeOutTime = 0.5f;

  public void Show(){ m_targetAlpha = 0.7f; m_fadeIn = true; m_fadeOut = false; }
  public void Hide(){ m_targetAlpha = 0.0f; m_fadeIn = false; m_fadeOut = true; }

  protected void Update()
  {
    if (DifficultyManager.s_customCursor) 
    {
      if (m_fadeOut)
      {
        Destroy(transform.parent.gameObject);
      }
      if (m_fadeIn)
      {
        m_currentAlpha = 1.0f;
      }

      renderer.material.color = new Color(1.0f, 1.0f, 1.0f, m_currentAlpha)*0.5f;
    }
    else 
    {
      if (m_fadeOut)
      {
        if (m_currentAlpha > m_targetAlpha)
        {
          // Alpha falls by 1/m_fadeOutTime per second. Example: 0.7 alpha with a 0.5 s fade-out
          // reaches zero in 0.35 s.
          m_currentAlpha -= Time.deltaTime / m_fadeOutTime;
        }
        else
        {
          Destroy(transform.parent.gameObject);
        }
      }

      if (m_fadeIn)
      {
        if (m_currentAlpha < m_targetAlpha)
        {
          m_currentAlpha += Time.deltaTime / m_fadeInTime;
        }
        else
        {
          m_fadeIn = false;
          m_currentAlpha = m_targetAlpha;
        }
      }

      Animation anim = renderer.animation;

      if(anim == null)
        anim = renderer.transform.parent.animation;

      if (m_fadeIn || m_fadeOut)
      {
        if( m_premultiplied )
        {
          renderer.material.color = new Color( m_currentAlpha, m_currentAlpha, m_currentAlpha, 0.0f ) * 0.5f;

          // Pause pulsing effect
          if(anim != null)
            anim.Stop();
        }
        else
          renderer.material.color = new Color( 1.0f, 1.0f, 1.0f, m_currentAlpha) * 0.5f;
      }
      else
      {
        // Resume pulsing effect
        if(anim != null)
          anim.Play();
      }
    }
  }

  protected void Start()
  {
    m_premultiplied = renderer.material.shader.name.ToLower().Contains("premultiplied");

    if( m_premultiplied )
      renderer.material.color = new Color( 0.0f, 0.0f, 0.0f, 0.0f ) * 0.5f;
    else
      renderer.material.color = new Color( 1.0f, 1.0f, 1.0f, 0.0f ) * 0.5f;
  }
}
