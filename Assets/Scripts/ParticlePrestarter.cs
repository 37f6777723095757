/*
 * Runs the particle system ahead at start so it begins already populated. It skips this when the
 * object's appearance controller reports the current appearance as hidden.
 */
using UnityEngine;

[AddComponentMenu("Particles/Particle Prestarter")]
public class ParticlePrestarter : MonoBehaviour
{
  public float m_timeStep = 0.2f;
  public int m_numSteps = -1;
  
  void Start()
  {
    Appearance controller = Appearance.FindController( transform );
    
    if( controller && !controller.CurrentAppearance().Visible )
      return;

    CustomMeshParticleEmitter custom = GetComponent<CustomMeshParticleEmitter>();
    
    // By default the steps cover one full particle lifetime. Example: maxEnergy 1 with 0.25 s
    // steps gives 4 steps.
    if(m_numSteps <= 0)
      m_numSteps = (int)(particleEmitter.maxEnergy / m_timeStep);
    
    for(int i=0;i<m_numSteps;i++)
    {
      if(custom != null)
        custom.Simulate( m_timeStep );
      else
        particleEmitter.Simulate( m_timeStep );
    }
  }
}
