/*
 * Adds m_spinRate degrees per second to the local z angle each frame; a negative rate spins the
 * other way.
 */
using UnityEngine;

[AddComponentMenu("Effects/Spin on Z")]
public class SpinZ : MonoBehaviour
{
    public float m_spinRate;
    
    protected void Update()
    {
        transform.localEulerAngles += Vector3.forward * m_spinRate * Time.deltaTime;
    }
}
