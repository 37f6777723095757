/*
 * Emits legacy ParticleEmitter particles at random points across a mesh, taken from a linked
 * MeshFilter or else a MeshCollider. CalcMeshStats builds a running total of per-triangle weights
 * from Mathfx.TriangleArea. RandomTriangleIndex binary-searches that total with a random value, so
 * heavier triangles are picked more often. Simulate adds a fractional amount to an emission count,
 * emits the whole part and moves the new particles onto the mesh. Update does this each frame
 * without stepping the emitter, while the public Simulate also steps it so the effect can be run
 * ahead of time.
 */
using UnityEngine;

[AddComponentMenu("Particles/Custom Mesh Particle Emitter")]
[RequireComponent(typeof(ParticleEmitter))]
public class CustomMeshParticleEmitter : MonoBehaviour
{
  public MeshFilter m_meshLink;
  public MeshCollider m_colliderLink;
  public bool m_emit = true;
  /// <summary>
  /// When this is nonzero, the rate is multiplied by total area divided by this value, so emission
  /// is per unit of area. Zero uses the emitter's rate as it stands.
  /// </summary>
  public float m_unitArea = 0.0f;

  protected Mesh m_mesh;

  protected float m_totalArea;
  protected float [] m_cumulativeArea;

  protected ParticleEmitter m_emitter;

  /// <summary>
  /// Carries the fractional leftover across calls, so low rates still emit over time.
  /// </summary>
  protected float m_particlesToEmit;

  public void Simulate( float deltaTime )
  {
    Simulate( deltaTime, true );
  }

  void Awake()
  {
    m_emitter = GetComponent<ParticleEmitter>();

    if(m_meshLink != null)
    {
      m_mesh = m_meshLink.mesh;

      if(!transform.IsChildOf(m_meshLink.transform))
        Debug.LogWarning("CustomMeshParticleEmitter is not child of mesh specifier", this);
    }
    else if(m_colliderLink != null)
    {
      m_mesh = m_colliderLink.sharedMesh;

      if(!transform.IsChildOf(m_colliderLink.transform))
        Debug.LogWarning("CustomMeshParticleEmitter is not child of mesh specifier", this);
    }

    if(m_mesh != null)
      CalcMeshStats();
  }

  void Update()
  {
    Simulate( Time.deltaTime, false );
  }

  protected void Simulate( float deltaTime, bool simEmitter )
  {
    if( m_emit )
    {
      if(m_mesh == null)
      {
        if(m_meshLink != null)
          m_mesh = m_meshLink.mesh;
        else if(m_colliderLink != null)
          m_mesh = m_colliderLink.sharedMesh;

        if(m_mesh == null)
        {
          Debug.LogWarning("Mesh Unrecoverable! Particles will not be emitted", this);
          return;
        }

        CalcMeshStats();
      }

      // The table is empty when the mesh has no triangles, so there is nowhere to place particles.
      if(m_cumulativeArea.Length == 0) // Pinched mesh/already simulated
        return;

      if( m_unitArea != 0.0f )
      {
        m_particlesToEmit +=
                deltaTime *
                Random.Range( m_emitter.minEmission, m_emitter.maxEmission ) *
                ( m_totalArea / m_unitArea );
      }
      else
      {
        m_particlesToEmit +=
          deltaTime *
          Random.Range( m_emitter.minEmission, m_emitter.maxEmission );
      }

      // Example: 0.4 carried plus 1.3 gives 1.7, so one particle is emitted and 0.7 is kept.
      int numParticles = Mathf.FloorToInt(m_particlesToEmit);

      m_particlesToEmit -= numParticles;

      m_emitter.Emit( numParticles );

      Particle[] particles = m_emitter.particles;

      // Emit appends the new particles, so they are taken to be the last numParticles entries.
      for( int particleIndex=particles.Length-numParticles; particleIndex<particles.Length; particleIndex++ )
      {
        int triIndex = RandomTriangleIndex();

        particles[particleIndex].position =
          Randomx.PointInTriangle(
            m_mesh.vertices[m_mesh.triangles[triIndex*3+0]],
            m_mesh.vertices[m_mesh.triangles[triIndex*3+1]],
            m_mesh.vertices[m_mesh.triangles[triIndex*3+2]] );

        // Mesh points are local, so world-space emitters need the full transform and local ones
        // only the scale.
        if(m_emitter.useWorldSpace)
          particles[particleIndex].position = transform.TransformPoint( particles[particleIndex].position );
        else
          particles[particleIndex].position = Vector3.Scale( particles[particleIndex].position, transform.lossyScale );
      }

      m_emitter.particles = particles;
    }

    if(simEmitter)
      m_emitter.Simulate( deltaTime );
  }

  protected void CalcMeshStats()
  {
    m_cumulativeArea = new float[m_mesh.triangles.Length/3];

    m_totalArea = 0.0f;

    for(int i=0;i<m_mesh.triangles.Length;i+=3)
    {
      Vector3 p1 = m_mesh.vertices[m_mesh.triangles[i]];
      Vector3 p2 = m_mesh.vertices[m_mesh.triangles[i+1]];
      Vector3 p3 = m_mesh.vertices[m_mesh.triangles[i+2]];

      float area = Mathfx.TriangleArea( p1, p2, p3 );

      m_totalArea += area;

      m_cumulativeArea[i/3] = m_totalArea;
    }
  }

  int RandomTriangleIndex()
  {
    // Picks the first triangle whose running total is at least a random value in the total range.
    // Example: with totals 2, 5 and 6, the value 3.1 selects index 1.
    float randomArea = Random.Range( 0.0f, m_totalArea );
    int imin = 0;
    int imax = m_cumulativeArea.Length;

    // Binary search
    int i = (int)((imax-imin) /2) + imin;

    while(true)
    {
      if( m_cumulativeArea[i] >= randomArea )
      {
        if( i == 0 || m_cumulativeArea[i-1] < randomArea )
          return i;
        else
        {
          imax = i;
          i = (int)((imax-imin) /2) + imin;
        }
      }
      else
      {
        imin = i;
        i = (int)((imax-imin) /2) + imin;
      }
    }
  }
}
