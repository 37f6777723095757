/*
 * Turns off emission on this object's custom mesh emitter and legacy emitter while a skippable
 * lockout is active or MetaEnabled is false. It recalculates whenever either of these changes. It
 * registers as a lockout watcher in Start and deregisters in OnDestroy.
 */
using UnityEngine;

[AddComponentMenu("Particles/Mark Non-lockout")]
public class NonlockoutParticles : MonoBehaviour, ILockoutWatcher
{
  protected bool m_metaEnabled = true;

  public bool MetaEnabled
  {
    get{ return m_metaEnabled; }
    set{ m_metaEnabled = value; UpdateVisibility(); }
  }

  public void OnLockoutEnable(){ UpdateVisibility(); }
  public void OnLockoutDisable(){ UpdateVisibility(); }

  protected void UpdateVisibility()
  {
    bool visible = MetaEnabled && !SkippableLockout.Active;

    CustomMeshParticleEmitter custom = GetComponent<CustomMeshParticleEmitter>();

    if( custom ) custom.m_emit = visible;

    ParticleEmitter emitter = GetComponent<ParticleEmitter>();

    if( emitter ) emitter.emit = visible;

  }

  protected void Start()
  {
    SkippableLockout.RegisterWatcher( this );
  }

  protected void OnDestroy()
  {
    SkippableLockout.DeregisterWatcher( this );
  }
}
