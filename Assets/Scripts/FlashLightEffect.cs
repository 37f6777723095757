/*
 * Keeps the first instance as a static target so DisableFlashLight can, from any caller, set
 * m_NodeCamera's far clip to 3000 and deactivate the effect's object along with its children.
 */
using UnityEngine;
using System.Timers;

public class FlashLightEffect : MonoBehaviour
{
    #region Singleton
    protected static FlashLightEffect s_instance;
    #endregion

	// Use this for initialization
	private void Awake ()
    {
        if (s_instance != null)
        {
            return;
        }

        s_instance = this;
	}
	
    public static void DisableFlashLight()
    {
        s_instance.m_NodeCamera.far = 3000.0f;
        s_instance.gameObject.SetActiveRecursively(false);
    }

    public Camera m_NodeCamera;
}
