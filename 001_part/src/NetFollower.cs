using UnityEngine;

/// <summary>
/// Meant to mirror the net sprites when the mouse moves left.
/// </summary>
public class NetFollower : MonoBehaviour
{
    public Sprite Net;
    public Sprite NetMask;
    public Sprite HotSpot;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        float MouseX = Input.mousePosition.x;
        
        // MouseX is read in the same frame, so this comparison is never true and the flip never
        // happens.
        if (MouseX < Input.mousePosition.x)
        {
            Vector3 flip = new Vector3(-1.0f, 0.0f, 0.0f);
            Net.transform.localScale = flip;
            NetMask.transform.localScale = flip;
            HotSpot.transform.localScale = flip;
        }
    }
}
