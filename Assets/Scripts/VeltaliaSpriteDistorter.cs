/*
 * Animates a mesh by adding a time-varying offset to every vertex, with a separate offset curve
 * for each corner of each group of four vertices. Each axis of an offset follows a cosine or sine
 * of time times a per-axis speed, scaled by the distance between m_min and m_max and added to
 * m_min. _Distort keeps the original vertex positions and rewrites the mesh from them every frame.
 * It fetches the mesh again if it becomes null, and restores the originals once StopDistortion
 * clears the running flag. Start begins the motion unless the object also has an Appearance
 * component.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
public class VectorDistortion
{
	public DistortionGraph m_graphX;
	public DistortionGraph m_graphY;
	public DistortionGraph m_graphZ;
	public Vector3 m_min = Vector3.zero;
	public Vector3 m_max = Vector3.zero;
	public Vector3 m_speed = Vector3.zero;

	Vector3 m_absDistance = Vector3.zero;

	public Vector3 Distort(float time)
	{
		// With m_min.x = -1, m_max.x = 1 and a Sin graph, x is -1 + sin * 2, so it runs from -3 to
		// 1, centred on m_min.
		m_absDistance = new Vector3(Mathf.Abs(m_max.x - m_min.x), Mathf.Abs(m_max.y - m_min.y), Mathf.Abs(m_max.z - m_min.z));
		return new Vector3(
			m_min.x + GetValue(time * m_speed.x, m_graphX) * m_absDistance.x,
			m_min.y + GetValue(time * m_speed.y, m_graphY) * m_absDistance.y,
			m_min.z + GetValue(time * m_speed.z, m_graphZ) * m_absDistance.z
			);
	}

	float GetValue(float time, DistortionGraph graph)
	{
		switch(graph)
		{
			case DistortionGraph.Cos:
				return Mathf.Cos(time);
			case DistortionGraph.Sin:
				return Mathf.Sin(time);
			// Any other graph value gives 0, which leaves that axis fixed at m_min.
			default:
				return 0;
		}
	}
}

public class VeltaliaSpriteDistorter : MonoBehaviour {

	public float m_iterationIncrement = 0;
	public VectorDistortion m_topLeft;
	public VectorDistortion m_topRight;
	public VectorDistortion m_bottomLeft;
	public VectorDistortion m_bottomRight;

	bool m_isRunning = false;
	float m_time = 0.0f;

	public void Start()
	{
		if( gameObject.GetComponent<Appearance>() == null )
		{
			StartDistortion();
		}
	}

	public void StartDistortion()
	{
		// StartCoroutine runs _Distort up to its first yield at once, so m_isRunning is already
		// true when this returns and a second call does nothing.
		if( !m_isRunning )
		{
			StartCoroutine(_Distort());
		}
	}
	
	public void StopDistortion()
	{
		m_isRunning = false;
	}
	
	public IEnumerator _Distort()
	{
		if( m_isRunning )
		{
			yield break;
		}
		
		m_isRunning = true;
		Mesh mesh = null;

		while( mesh == null )
		{
			mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
			yield return null;
		}

		Vector3[] vertices = mesh.vertices;
		// Each read of mesh.vertices returns its own array, so originalVertices stays unchanged
		// while vertices is edited.
		var originalVertices = mesh.vertices;

		m_time = 0;

		while( m_isRunning )
		{
			if( mesh == null )
			{
				while( mesh == null )
				{
					if( !m_isRunning )
					{
						yield break;
					}
					
					mesh = (GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
					yield return null;
				}
				
				vertices = mesh.vertices;
				originalVertices = mesh.vertices;
			}

			m_time += Time.deltaTime;

			for( int i=0; i<vertices.Length; i+=4 )
			{
				// Each block of four vertices is taken as bottom-left, bottom-right, top-left,
				// top-right; adding i * m_iterationIncrement to the time shifts the phase of each
				// later block.
				vertices[i] 	= originalVertices[i] 		+ m_bottomLeft.Distort(m_time + i*m_iterationIncrement);
				vertices[i+1]	= originalVertices[i+1]		+ m_bottomRight.Distort(m_time + i*m_iterationIncrement);
				vertices[i+2] 	= originalVertices[i+2]		+ m_topLeft.Distort(m_time + i*m_iterationIncrement);
				vertices[i+3] 	= originalVertices[i+3] 	+ m_topRight.Distort(m_time + i*m_iterationIncrement);
			}

			mesh.vertices = vertices;

			yield return null;
		}

		// Once stopped, the mesh gets its original vertex positions back.
		mesh.vertices = originalVertices;
	}
}
