/*
 * Shows or hides an indicator renderer and hides the cursor while it shows; the m_showing guard
 * turns repeated calls into no-ops. Suppressors are kept in a static list that all instances
 * share, and destroyed ones are pruned after each level load.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("GUI/Lockout Indicator")]
public class LockoutIndicator : MonoBehaviour
{
  protected static List<Object> m_suppressors = new List<Object>();

  protected bool m_showing = false;

  public static void AddSuppressor( Object obj ) { m_suppressors.Add( obj ); }
  public static void RemoveSuppressor( Object obj ) { m_suppressors.Remove( obj ); }

  protected void Show()
  {
    if(m_showing)
      return;

    m_showing = true;
    Screen.showCursor = false;
    renderer.enabled = true;
  }

  protected void Hide()
  {
    if(!m_showing)
      return;

    m_showing = false;
    Screen.showCursor = true;
    renderer.enabled = false;
  }

  protected void OnLevelWasLoaded()
  {
    m_suppressors.RemoveAll( delegate( Object x ) { return x == null; } );
  }
}
