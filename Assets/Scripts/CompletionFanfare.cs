/*
 * Plays a completion sound and spawns a visual effect through a scene singleton that the first
 * Awake registers. Go returns the coroutine so callers can yield on it: it finishes after the
 * effect's animation clip has run and the effect has been destroyed.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")] // Hide in menu
public class CompletionFanfare : MonoBehaviour
{
  public GameObject m_visualEffect;
  public AudioClip m_soundEffect;

  static CompletionFanfare s_instance;

  /// <summary>
  /// This call needs an instance to have registered in Awake beforehand.
  /// </summary>
  public static Coroutine Go()
  {
    return s_instance.StartCoroutine( s_instance.Animate() );
  }

  IEnumerator Animate()
  {
    if(m_soundEffect != null)
      AudioManager.PlaySFX(m_soundEffect, true, false);
    
    if(m_visualEffect != null)
    {
      GameObject effect = (GameObject)Instantiate(m_visualEffect);

      if( effect.animation )
        yield return new WaitForSeconds( effect.animation.clip.length );

      Destroy( effect );
    }
  }

  void Awake()
  {
    if(s_instance != null)
      Debug.Log("Multiple instances of CompletionFanfare singleton.");
    else
      s_instance = this;
  }
}
