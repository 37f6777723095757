/*
 * Makes a mesh wobble using a coroutine started on enable. The coroutine keeps the vertex
 * positions read when it starts. On each frame the renderer is visible, it moves every vertex by a
 * wave offset of up to m_distance per axis, with the phase advancing by m_speed per second.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu ("Effects/Mesh Distorter")]
public class MeshDistortor : MonoBehaviour
{
    [SerializeField]
    private float m_distance = 10.0f;

    [SerializeField]
    private float m_speed = 0.2f;

    private float m_time;

    private void OnEnable()
    {
        // A loop still alive from before a disable is stopped, so only one moves the mesh.
        StopCoroutine("Distort");
        StartCoroutine("Distort");
    }

    private IEnumerator Distort()
    {
        Mesh mesh = GetComponent<MeshFilter>().mesh;
        Vector3[] vertices = mesh.vertices;
        // mesh.vertices returns a new array on each read, so these two arrays are separate and the
        // originals stay untouched.
        Vector3[] originalVertices = mesh.vertices;

        while (true)
        {
            if (renderer.enabled)
            {
                // m_time is a field, so the phase carries over when the coroutine is restarted.
                m_time += Time.deltaTime * m_speed;

                for (int i = 0; i < mesh.vertices.Length; ++i)
                {
                    Vector3 original = originalVertices[i];
                    Vector3 offset = new Vector3(
                        Mathf.Cos(m_time - original.x),
                        Mathf.Sin(m_time + original.y),
                        Mathf.Sin(m_time + original.z));
                    vertices[i] = original + offset * m_distance;
                }

                mesh.vertices = vertices;
            }

            yield return 1;
        }
    }
}
