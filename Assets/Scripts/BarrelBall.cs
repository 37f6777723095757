using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class BarrelBall : MonoBehaviour
{
    //parent puzzle
    [SerializeField]BarrelParentPuzzle m_parentPuzzle = null;           //track the parent puzzle
    [SerializeField]BarrelSpot m_defaultSpot = null;                    //default spot if blank
    /// <summary>
    /// Persisted id of the spot the ball sits on. 0 means it has not been placed yet.
    /// </summary>
    [SerializeField]StateInt m_ballStateVar = null;                     //state var
    [SerializeField]GameObject m_lidObject = null;                      //how to unrender us when we move
    [SerializeField]GameObject m_sceneObject = null;                    //how to unrender us when we move
    /// <summary>
    /// Movement speed in world units per second. At 0, the translate duration divides by zero.
    /// </summary>
    [SerializeField]int m_speed = 0;                                    //how fast we move

    [SerializeField]protected Renderer[] m_renderer = null;             //for anim
    [SerializeField]protected float m_heatSpeed = 4.0f;
    [SerializeField]protected float m_coolSpeed = 2.0f;
    [SerializeField]protected Color m_overrideColour = new Color(0.5f, 0.5f, 0.5f, 0.5f);

    bool m_isMoving = false;                                            //check if non-interactable
    /// <summary>
    /// The direction the next click sends the ball, set from the dir passed to _Move.
    /// </summary>
    bool m_goingNext = true;                                            //check where we want to go with click

    public bool IsBusy
    {
        get
        {
            return m_isMoving;
        }
        set
        {
        }
    }

    //public initializtion function
    public void InitBall()
    {
        Reset();
    }
    
    //set position to default spot
    public void Reset()
    {
        m_ballStateVar.Value = m_defaultSpot.GetId();
        // Reparents to the scene so the ball draws in front of the lid after a reset.
        transform.parent = m_sceneObject.transform;
        Vector3 newPos = new Vector3(m_defaultSpot.transform.position.x, m_defaultSpot.transform.position.y, transform.position.z);
        transform.position = newPos;
    }

    //called when scene begins
    public void Awake()
    {
        // Restores a saved position on load. Awake runs before InitBall, so this only sets the
        // transform.
        if (m_ballStateVar.Value != 0)
        {
            //get position of where we actually are according to the parent puzzle
            Vector3 pos = m_parentPuzzle.GetSpotPos(m_ballStateVar.Value);

            //ignore if sentinel
            if (pos.x == 0f && pos.y == 0f && pos.z == 0f)
                return;

            //update position immediately
            transform.position = new Vector3(pos.x, pos.y, transform.position.z);
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Hover only works while the puzzle is active and no ball or lid is animating.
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

    public int GetCurrentSpotId()
    {
        return m_ballStateVar.Value;
    }

    public void OnInputDown()
    {
        // Clicks are dropped while anything moves, so moves cannot overlap.
        if (!m_parentPuzzle.Active || m_parentPuzzle.IsBusy())
            return;

        m_parentPuzzle.BallClicked(m_ballStateVar.Value, m_goingNext);
    }

    //Unified move function
    public IEnumerator _Move(List<BarrelSpot> spotList, bool dir, int lastId, bool isLid)
    {
        //now we are busy
        m_isMoving = true;

        //start from top
        Vector3 start = transform.position;

        //for each pos on the path...
        foreach (BarrelSpot spot in spotList)
        {
            //end at spot pos
            Vector3 end = new Vector3(spot.transform.position.x, spot.transform.position.y, transform.position.z);

            //move there
            yield return StartCoroutine(_Translate(start, end));

            //start for next one
            start = transform.position;
        }

        //set direction
        m_goingNext = dir;

        //update variable
        m_ballStateVar.Value = lastId;

        //write lid transform to display ball behind lid (if lid)
        if (isLid == true)
        {
            // Parenting to the lid makes the ball turn with it and draw behind it.
            this.transform.parent = m_lidObject.transform;
        }
        //write scene transform to display ball in front of lid
        else
        {
            this.transform.parent = m_sceneObject.transform;
        }

        //no longer busy
        m_isMoving = false;

        yield break;
    }

    //moves the ball from pa to pb. assumes move is valid
    private IEnumerator _Translate(Vector3 start, Vector3 end)
    {
        //smoothly move the ball up to the spot
        float length = 0.5f;

        //get how far we need to go on the x and y axis
        float xDiff = end.x - start.x;
        float yDiff = end.y - start.y;

        //check which one is farther to move
        if (Mathf.Abs(xDiff) > Mathf.Abs(yDiff))
        {
            //get distance of x axis
            length = Mathf.Abs(xDiff) / m_speed;
        }
        //else use y axis
        else
        {
            //get distance of y axis
            length = Mathf.Abs(yDiff) / m_speed;
        }

        float startTime = Time.time;
        float t = 0f;
        while (t < 1f)
        {
            t = (Time.time - startTime) / length;

            //out of bounds check.
            if (t > 1f) t = 1f;

            transform.position = new Vector3(start.x + ((end.x - start.x) * t), start.y + ((end.y - start.y) * t), transform.position.z);
            yield return 0;
        }
        transform.position = end;
    }
    
    //update position to win position
    public void SetWin(BarrelSpot winspot)
    {
        //update state variable
        m_ballStateVar.Value = winspot.GetId();

        //update transform
        Vector3 newPos = new Vector3(winspot.transform.position.x, winspot.transform.position.y, transform.position.z);
        transform.position = newPos;
    }
}
