/*
 * Lets the player turn a lid in quarter steps, storing its angle in a state int so the rotation
 * survives reloads. A click, accepted only while the parent puzzle is active and not busy, moves
 * the stored angle one step, then a coroutine animates the transform toward it and marks the lid
 * busy meanwhile. Awake restores the transform from the stored angle, and Update fades a highlight
 * in while the lid is hovered.
 */
using UnityEngine;
using System.Collections;

public class BarrelLid : MonoBehaviour
{
    //parent puzzle
    [SerializeField]BarrelParentPuzzle m_parentPuzzle = null;           //track the parent puzzle
    [SerializeField]StateInt m_lidStateVar = null;                      //state var

    [SerializeField]protected Renderer[] m_renderer = null;             //for anim
    [SerializeField]private float m_rotateSpeed = 0.5f;


    /// <summary>
    /// True only while _RotateLid runs; IsBusy reports it, and its setter discards writes.
    /// </summary>
    bool m_isRotating = false;

    public bool IsBusy
    {
        get
        {
            return m_isRotating;
        }
        set
        {
        }
    }

    public AudioClip RotateSound;

    [SerializeField]
    protected float m_heatSpeed = 4.0f;

    [SerializeField]
    protected float m_coolSpeed = 2.0f;

    [SerializeField]
    protected Color m_overrideColour = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    //set position to default spot
    public void Reset()
    {
        m_lidStateVar.Value = 0;
        transform.eulerAngles = new Vector3(0, 0, 0);
    }

    //called when scene begins
    public void Awake()
    {
        // Only the four quarter angles are restored; any other stored value leaves the transform
        // as authored.
        switch (m_lidStateVar.Value)
        {
            case 0:
                //no changes needed
                break;
            case 270:
                transform.eulerAngles = new Vector3(0, 0, 270);
                break;
            case 180:
                transform.eulerAngles = new Vector3(0, 0, 180);
                break;
            case 90:
                transform.eulerAngles = new Vector3(0, 0, 90);
                break;
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Highlight alpha climbs at m_heatSpeed per second up to the override alpha, so with 4 and
        // 0.5 it is full after 0.125 s; otherwise it drops at m_coolSpeed and the renderer is
        // switched off once it reaches zero.
        if (m_parentPuzzle.Active && HybridInput.LastHovered == this.gameObject && !m_parentPuzzle.IsBusy())
        {
            //Current mouse over button
            for (int i = 0; i < m_renderer.Length; i++)
            {
                m_renderer[i].enabled = true;
                Color newColor = m_renderer[i].material.color;
                newColor.a = Mathf.Min(m_overrideColour.a, newColor.a + m_heatSpeed * Time.deltaTime);
                m_renderer[i].material.color = newColor;
            }
        }
        else
        {
            for (int i = 0; i < m_renderer.Length; i++)
            {
                Color newColor = m_renderer[i].material.color;
                newColor.a = Mathf.Max(0f, newColor.a - m_coolSpeed * Time.deltaTime);
                m_renderer[i].material.color = newColor;
                if (newColor.a == 0f)
                {
                    m_renderer[i].enabled = false;
                }
            }
        }
    }

    public int GetLidRotation()
    {
        return m_lidStateVar.Value;
    }

    public void OnInputDown()
    {
        if (!m_parentPuzzle.Active || m_parentPuzzle.IsBusy())
            return;

        RotateLid();
    }
    
    /// <summary>
    /// Each click subtracts 90 degrees and wraps: 0, 270, 180, 90, then 0 again; an unexpected
    /// stored value is left unchanged but the animation still starts.
    /// </summary>
    private void RotateLid()
    {
        //90shortwayaround
        switch (m_lidStateVar.Value)
        {
            case 0:
                m_lidStateVar.Value = 270;
                break;
            case 270:
                m_lidStateVar.Value = 180;
                break;
            case 180:
                m_lidStateVar.Value = 90;
                break;
            case 90:
                m_lidStateVar.Value = 0;
                break;
        }

        StartCoroutine(_RotateLid());
    }

    //move the lid to next position, update it's pos, and update the ball if desired
    private IEnumerator _RotateLid()
    {
        //now we are busy
        m_isRotating = true;
        
        AudioManager.PlaySFX(RotateSound);

        // Starting at 0 would make the turn to 270 sweep forward through three quarters, so 0 is
        // treated as 360 and the lid goes from 360 to 270, a single quarter turn like the other
        // steps.
        float startRot = transform.eulerAngles.z;
        float endRot = m_lidStateVar.Value;

        //fix off by one hack
        if(startRot == 0)
            startRot = 360f;
        

        float startTime = Time.time;
        float t = 0f;
        while (t < 1f)
        {
            // m_rotateSpeed is a duration in seconds, not a rate: with 0.5 every quarter turn
            // takes half a second.
            t = (Time.time - startTime) / m_rotateSpeed;

            //out of bounds check.
            if (t > 1f) t = 1f;

            transform.eulerAngles = new Vector3(0, 0, startRot + ((endRot - startRot) * t));
            yield return 0;
        }
        // Snaps to the exact stored angle once the loop ends.
        transform.eulerAngles = new Vector3(0, 0, m_lidStateVar.Value);
        //no longer busy
        m_isRotating = false;

        yield break;
    }

    //update position to win position
    public void SetWin()
    {
        transform.eulerAngles = new Vector3(0, 0, 0);
    }
}
