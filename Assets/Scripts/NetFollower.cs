using UnityEngine;

/// <summary>
/// Meant to mirror the net sprites when the mouse moves left.
/// </summary>
public class NetFollower : MonoBehaviour
{
    public Sprite Net;
    public Sprite NetMask;
    public Sprite HotSpot;
    private float lastMouseX;

    // Use this for initialization
    void Start()
    {
        lastMouseX = Input.mousePosition.x;
    }

    // Update is called once per frame
    void Update()
    {
        float MouseX = Input.mousePosition.x;
        
        // MouseX is compared with the position from the previous frame to detect leftward movement.
        if (MouseX < lastMouseX)
        {
            Vector3 flip = new Vector3(-1.0f, 1.0f, 1.0f);
            Net.transform.localScale = flip;
            NetMask.transform.localScale = flip;
            HotSpot.transform.localScale = flip;
        }
        lastMouseX = MouseX;
    }
}
