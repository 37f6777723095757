/*
 * Sets the application's target frame rate to 30 on Awake, then destroys its own object.
 */
using UnityEngine;

[AddComponentMenu("Utilities/LimitFrameRate")]
public class LimitFrameRate : MonoBehaviour
{
	protected const int m_targetFrameRate = 30;

	protected void Awake()
	{
		Application.targetFrameRate = m_targetFrameRate;
		Destroy(gameObject);
	}
}
