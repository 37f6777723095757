/*
 * Chooses the next hint target and keeps it in static fields that the properties expose.
 * InitNextChallengeNode asks ChallengeGraph for a challenge at the open zoomup, or else at the
 * state manager's current location. When none is found, it builds a placeholder named PathCN whose
 * object name points at the next node of an A* path toward the node named "EndGame". The first
 * instance's Awake loads the world map these searches use. SetZoomup and ClearZoomup change the
 * zoomup name and kill any shown hint.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class HintFinder : MonoBehaviour
{
    /// <summary>
    /// One search object is shared by every call, and its Solution is read right after each
    /// FindPath.
    /// </summary>
    private static AStar m_astar = new AStar();
    private static WorldNode m_goalNode;
    private static WorldNode m_startNode;
    
    protected static ChallengeNode m_currentChallengeNode;
    /// <summary>
    /// True after a PathCN placeholder is chosen, false after a challenge from ChallengeGraph.
    /// </summary>
    protected static bool m_currentChallengeNodeCost;
    private static string m_currentZoomup = string.Empty;
    
    /// <summary>
    /// Singleton
    /// </summary>
    protected static HintFinder s_instance;

    protected void Awake()
    {
        // Only the first instance loads the map; later instances do nothing here.
        if ( s_instance == null )
        {   //This is now the new s_instance
            s_instance = this;
            //Load the map
            WorldMap.Load("TextAssets/map.xml");
        }
        else
        {   //Multiple HintSystems!

        }
    }

    public static ChallengeNode CurrentChallenge
    {
        get { return m_currentChallengeNode; }
    }

    public static string CurrentZoomup
    {
        get { return m_currentZoomup; }
    }

    public static bool CurrentCost
    {
        get { return m_currentChallengeNodeCost; }
    }

    public static void ClearZoomup()
    {
        SetZoomup(string.Empty);
        HintHandler.KillHint();
    }

    public static void SetZoomup(string ZoomupName)
    {
        m_currentZoomup = ZoomupName;
        HintHandler.KillHint();
    }

    public static void InitNextChallengeNode()
    {
        //Check if we are in a zoomup
        if (Zoomup.Current != null && m_currentZoomup != string.Empty)
        {
            Debug.Log("Looking for Challenge in Zoomup: " + CurrentZoomup);
            m_currentChallengeNode = ChallengeGraph.GetChallengeForLocation(CurrentZoomup);
            //If we are in a zoomup and there isn't an existing challenge node, go looking for a path update Hint
            if (CurrentChallenge == null && Zoomup.Current.m_isWorldNode)
            {
                Debug.Log("2.5(World Node Zoomup)Looking For Path\nCurrent Location: " + m_currentZoomup);
                ChallengeNode node = new ChallengeNode("PathCN");
                node.HintKey = " ";
                node.TaskKey = " ";

                m_startNode = WorldMap.GetNode(m_currentZoomup);
                node.Location = m_currentZoomup;
                m_goalNode = WorldMap.GetNode("EndGame");
                m_startNode.GoalNode = m_goalNode;

                m_astar.FindPath(m_startNode, m_goalNode);
                // The count check guarantees that index 1, the step after the start, exists.
                if (m_astar.Solution.Count >= 2)
                {
                    node.ObjectName = "hint-" + ((WorldNode)m_astar.Solution[1]).name;
                    m_currentChallengeNode = node;
                    m_currentChallengeNodeCost = true;
                }
                else
                {
                    Debug.Log("Couldn't Find Next Location in Zoomup World Node");
                }
            }
            //close the zoomup any time there isn't a challenge
            if (CurrentChallenge == null)
            {
                Zoomup.Current.Close();
                Debug.Log("2(Closed Zoom)Looking For Path\nCurrent Location: " + StateManager.CurrentLocationVar().Value);
                //We need to search for the next challenge from the spot they were in
                m_currentChallengeNode = ChallengeGraph.GetChallengeForLocation(StateManager.CurrentLocationVar().Value);
            }
        }
        else
        {   //We are in-scene, look for a challenge
            Debug.Log("4(HINT IN SCENE)Looking For Path\nCurrent Location: " + StateManager.CurrentLocationVar().Value);
            m_currentChallengeNode = ChallengeGraph.GetChallengeForLocation(StateManager.CurrentLocationVar().Value);
        }

        // This placeholder is stored even when no path is found, and then its ObjectName is not
        // assigned here.
        if (CurrentChallenge == null)
        {   //use the a-star solution to point a direction
            ChallengeNode node = new ChallengeNode("PathCN");
            node.HintKey = " ";
            node.TaskKey = " ";
            Debug.Log("6Looking For Path\nCurrent Location: " + StateManager.CurrentLocationVar().Value);

            m_startNode = WorldMap.GetNode(StateManager.CurrentLocationVar().Value);
            node.Location = StateManager.CurrentLocationVar().Value;
            m_goalNode = WorldMap.GetNode("EndGame");
            m_startNode.GoalNode = m_goalNode;

            m_astar.FindPath(m_startNode, m_goalNode);
            if (m_astar.Solution.Count >= 2)
            {
                node.ObjectName = "hint-" + ((WorldNode)m_astar.Solution[1]).name;
            }
            else
            {
                Debug.Log("Couldn't Find Next Location");
            }
            m_currentChallengeNode = node;
            m_currentChallengeNodeCost = true;
        }
        else if (CurrentChallenge.Name != "PathCN")
        {
            m_currentChallengeNodeCost = false;
        }
        // CurrentChallenge cannot be null here, because the block above replaces a null result
        // with the placeholder.
        Debug.Log("Next Hint: " + CurrentChallenge.Name + " Loc: " + CurrentChallenge.Location + " Obj: " + CurrentChallenge.ObjectName);
    }

}
