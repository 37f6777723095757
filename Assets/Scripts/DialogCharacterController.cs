using UnityEngine;

public class DialogCharacterController : MonoBehaviour {
    public Animation Idle;
    public Animation Talk;
    public Animation EyeBlink;
    public string Talk_Name;

	void Awake () 
    {
        if (Idle != null)
        {
            Idle.Play();
        }
	}
	
    /// <summary>
    /// Loops talk, and starts it only if it is not already running, so repeated StartLine calls
    /// don't restart it.
    /// </summary>
    public void StartLine()
    {
        Talk[Talk_Name].wrapMode = WrapMode.Loop;
        if (!Talk.isPlaying)
        {
            Talk.Play();
        }
    }

    public void EndLine()
    {
        if (Talk != null)
        {
            // Default wrap lets the current talk cycle finish instead of cutting it off.
            Talk[Talk_Name].wrapMode = WrapMode.Default;
        }

        if (EyeBlink != null)
        {
            EyeBlink.Play();
        }
    }
}
