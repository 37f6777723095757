/*
 * Holds one node of the barrel track: an id, a lid flag, and a previous and a next neighbour for
 * each of four lid angles. BarrelParentPuzzle walks these links to build the ball's path, and a
 * null link ends a walk in that direction.
 */
using UnityEngine;

public class BarrelSpot : MonoBehaviour
{
    /// <summary>
    /// Id that BarrelParentPuzzle matches against clicks, m_winId and GetSpotPos; lookups take the
    /// first spot with a given id.
    /// </summary>
    [SerializeField] private int m_id;
    [SerializeField] private bool m_isLidSpot;
    /// <summary>
    /// Each angle has its own pair of links, so the same spot can lead to different neighbours
    /// depending on the lid rotation.
    /// </summary>
    [SerializeField] private BarrelSpot m_prev0Spot;
    [SerializeField] private BarrelSpot m_prev90Spot;
    [SerializeField] private BarrelSpot m_prev180Spot;
    [SerializeField] private BarrelSpot m_prev270Spot;
    [SerializeField] private BarrelSpot m_next0Spot;
    [SerializeField] private BarrelSpot m_next90Spot;
    [SerializeField] private BarrelSpot m_next180Spot;
    [SerializeField] private BarrelSpot m_next270Spot;

    /// <summary>
    /// Reports m_isLidSpot; the puzzle passes the value of the last spot in a path to the ball's
    /// move as moveToLid.
    /// </summary>
    public bool IsListSpot
    {
        get
        {
            return m_isLidSpot;
        }
        set { }
    }

    public BarrelSpot Prev0Spot
    {
        get
        {
            return m_prev0Spot;
        }
        set
    {}
    }
    public BarrelSpot Prev90Spot
    {
        get
        {
            return m_prev90Spot;
        }
        set
        {}
    }

    public BarrelSpot Prev180Spot
    {
        get
        {
            return m_prev180Spot;
        }
        set
        {}
    }
    public BarrelSpot Prev270Spot
    {
        get
        {
            return m_prev270Spot;
        }
        set
        {}
    }
    public BarrelSpot Next0Spot
    {
        get
        {
            return m_next0Spot;
        }
        set
        { }
    }
    public BarrelSpot Next90Spot
    {
        get
        {
            return m_next90Spot;
        }
        set
        { }
    }
    public BarrelSpot Next180Spot
    {
        get
        {
            return m_next180Spot;
        }
        set
        { }
    }
    public BarrelSpot Next270Spot
    {
        get
        {
            return m_next270Spot;
        }
        set
        { }
    }

	void Start () 
    {
	
	}

	void Update () 
    {
	
	}

    public int GetId()
    {
        return m_id;
    }

    /// <summary>
    /// Logs the id and the world x and y of this spot.
    /// </summary>
    public void DumpPosition()
    {
        Debug.Log("##### BARREL SPOT [" + m_id + "] x: " + gameObject.transform.position.x + " y: " + gameObject.transform.position.y);
    }
}
