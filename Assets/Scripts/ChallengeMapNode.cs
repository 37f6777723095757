using System;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// XML Loadable Node: this node holds it's h(x) and g(x) values as well extra data used to describe the potential
/// paths available from this node.
/// </summary>
[XmlType("node")]
public class ChallengeMapNode : AStarNode
{
    #region Fields
    #region Serialized Variables
    [XmlAttribute("name")]
    public string name;                                 //Name of Node
    [XmlAttribute("x")]
    public float x;                                     //x - Position in Grid
    [XmlAttribute("y")]
    public float y;                                     //y - Position in Grid
	[XmlAttribute("completer")]
	public string completer;							//StateBool Variable that triggers when this node is passed

    [XmlArray("paths"), XmlArrayItem("path")]
	public List<ChallengeMapPath> m_paths;				//Map Paths - Attached Nodes
    [XmlArray("challenges"), XmlArrayItem("challenge")]
    public List<ChallengeMapChallenge> m_challenges;    //Challenges at this node 
    #endregion
    #region Internal Data

    private bool m_sortedChallenges = false;            //Have the hints attached to this challenge been sorted ( (optomization) )

    #endregion
    #endregion
    #region Constructors
    /// <summary>
    /// XmlSerializer needs a parameterless constructor.
    /// </summary>
    public ChallengeMapNode()
    {
    }

    public ChallengeMapNode(AStarNode AParent, AStarNode AGoalNode, double ACost, float AX, float AY)
        : base(AParent, AGoalNode, ACost)
    {
        x = AX;
        y = AY;
    }
    #endregion
    #region Properties
    /// <summary>
    /// g(x) - the total cost from the start to the node
    /// </summary>
    [XmlIgnore]
    public override double Cost { get { return base.Cost; } set { base.Cost = value; } }
    
    /// <summary>
    ///  h(x) - an admissible estimate of the distance of the node from the goal 
    ///  (h(x) cannot overestimate the distance from the goal) 
    /// </summary>
    [XmlIgnore]
    public override double GoalEstimate { get { return base.GoalEstimate; } set { base.GoalEstimate = value; } }

    /// <summary>
    /// f(x) - the node score which determines node order
    /// </summary>
    [XmlIgnore]
    public override double TotalCost { get { return base.TotalCost; } }
	
	/// <summary>
	/// False when no completer is set. Otherwise the named variable must be a StateBool, or the
	/// cast throws.
	/// </summary>
	[XmlIgnore]
	public bool NodeComplete
	{
		get
		{
			if(string.IsNullOrEmpty(completer) == false)
			{
                StateVariableChecker nodeCheck = new StateVariableChecker((StateBool)StateManager.FindVariable(completer));
                return nodeCheck.Check();
			}
			return false;
		}
	}

    /// <summary>
    /// Add this nodes Paths into the list of successors
    /// </summary>
    /// <param name="ASuccessors">The list of successors to add to</param>
    private void AddSuccessor(List<AStarNode> ASuccessors)
    {
        // Every open path costs 1, so Cost counts steps from the start. A path name must match a
        // loaded node name exactly.
        for (int pathIndex = 0; pathIndex < m_paths.Count; pathIndex++)
        {
            // Check to see if this Path is open
            if (m_paths[pathIndex].PathIsOpen)
            {
                ChallengeMapNode node = ChallengeMap.GetNode(m_paths[pathIndex].name);
                ChallengeMapNode newNode = new ChallengeMapNode(this, GoalNode, Cost + 1, node.x, node.y);
                //Copy over the relevent data
                newNode.name = node.name;
                newNode.completer = node.completer;
                // The lists are shared with the map's node, not copied. Sorting challenges on a
                // copy therefore reorders the map's list too.
                newNode.m_paths = node.m_paths;
                newNode.m_challenges = node.m_challenges;

                // This skips stepping straight back to the parent. The start has no parent, so all
                // of its open paths are kept.
                if (!newNode.IsSameState(Parent))
                {
                    ASuccessors.Add(newNode);
                }
            }
        }
    }

    #endregion
    #region Methods
    /// <summary>
    /// Names are compared case-insensitively. A node of any other AStarNode type makes the cast
    /// throw.
    /// </summary>
    public override bool IsSameState(AStarNode ANode)
    {
        // Node can't be null
        if (ANode != null)
        {
            // Nodes are identical when they have the same name
            // (case insensitive)
            return String.Compare(((ChallengeMapNode)ANode).name, name, true) == 0;
        }
        return false;
    }

    /// <summary>
    /// Gets the estimate distance to the goal node
    /// </summary>
    public override void Calculate()
    {
        if (GoalNode != null)
        {
            // get the distance from this node to the goal
            double dx = x - ((ChallengeMapNode)GoalNode).x;
            double dy = y - ((ChallengeMapNode)GoalNode).y;
            GoalEstimate = (double)Mathf.Sqrt((float)(dx * dx + dy * dy));
        }
        else
        {
            GoalEstimate = 5;
        }
    }

    /// <summary>
    /// Gets this nodes successors from its paths
    /// </summary>
    /// <param name="ASuccessors">Next list of nodes to process</param>
    public override void GetSuccessors(List<AStarNode> ASuccessors)
    {
        // Clear the cache of successors
        ASuccessors.Clear();

        // Add the successors
        AddSuccessor(ASuccessors);
    }

    /// <summary>
    /// Output to Console
    /// </summary>
    public override void PrintNodeInfo()
    {
        string Paths = string.Empty;
        string Challenges = string.Empty;

        // Enabled is read before m_statevars on each line, and that read fills m_statevars, so the
        // indexing below depends on this order.
        foreach (ChallengeMapPath path in m_paths)
        {
            Paths += "Path: " + path.name + "\n";
            for (int stateIndex = path.m_metastates.Count - 1; stateIndex >= 0; stateIndex--)
            {
                Paths += "  Metastate: " + path.m_metastates[stateIndex].index + " (" + path.m_metastates[stateIndex].active + ") Enabled: " + path.m_metastates[stateIndex].Enabled + "\n";
                for (int statevarIndex = 0; statevarIndex < path.m_metastates[stateIndex].m_statevarsnames.Count; statevarIndex++)
                {
                    Paths += "    StateVar: " + path.m_metastates[stateIndex].m_statevarsnames[statevarIndex] + " > " + path.m_metastates[stateIndex].m_statevars[statevarIndex].Check() + "\n"; ;
                }
            }
        }
        foreach (ChallengeMapChallenge challenge in m_challenges)
        {
            Challenges += "Challenge: " + challenge.name + " Priority: " + challenge.priority + "\n";
            for (int stateIndex = challenge.m_metastates.Count - 1; stateIndex >= 0; stateIndex--)
            {
                Challenges += "  Metastate: " + challenge.m_metastates[stateIndex].index + " (" + challenge.m_metastates[stateIndex].active + ") Enabled: " + challenge.m_metastates[stateIndex].Enabled + "\n";
                for (int statevarIndex = 0; statevarIndex < challenge.m_metastates[stateIndex].m_statevarsnames.Count; statevarIndex++)
                {
                    Challenges += "    StateVar: " + challenge.m_metastates[stateIndex].m_statevarsnames[statevarIndex] + " > " + challenge.m_metastates[stateIndex].m_statevars[statevarIndex].Check() + "\n"; ;
                }
            }
        }

        string ParentName = "null";
        if (Parent != null)
        {
            ParentName = ((ChallengeMapNode)Parent).name;
        }
        string GoalName = "null";
        if (GoalNode != null)
        {
            GoalName = ((ChallengeMapNode)GoalNode).name;
        }

        Debug.Log(
            "Name: " + name + " Parent: " + ParentName + " Goal:" + GoalName + "\n" +
            "X: " + x + " Y: " + y + "\n" +
            "Cost: " + Cost + " Est: " + GoalEstimate + " Total: " + TotalCost + "\n" +
            Paths + "\n" + Challenges);
    }

    /// <summary>
    /// Used to sort nodes (in order of highest TotalCost)
    /// </summary>
    /// <param name="obj">object to use to compare</param>
    /// <returns>Comparer.Default.Compare results</returns>
    public override int CompareTo(object obj)
    {
        return System.Collections.Comparer.Default.Compare(((ChallengeMapNode)obj).TotalCost, TotalCost);
    }

    /// <summary>
    /// Make this node the goal if it is not completed and has an active challenge
    /// </summary>
    public void EvaluateGoal()
    {
        if (NodeComplete)
        {   //We have passed through this node so it is no longer really a goal
            return;
        }
        SortChallenges();
        for (int index = 0; index < m_challenges.Count; index++)
        {
            if (m_challenges[index].ChallengeIsActive)
            {
                GoalNode = this;
                
            }
        }
    }

    /// <summary>
    /// Find any active challenges at this node and return them
    /// </summary>
    [XmlIgnore]
    public List<string> ActiveHint
    {
        get
        {
            List<string> hints = new List<string>();
            if (!NodeComplete)
            {
                SortChallenges();
                for (int index = 0; index < m_challenges.Count; index++)
                {
                    if (m_challenges[index].ChallengeIsActive)
                    {
                        hints.Add(m_challenges[index].name);
                        return hints;
                    }
                }
            }
            // This uses the shared map pathfinder, so every call overwrites its Solution.
            ChallengeMap.Pathfinder.FindPath(this, ChallengeMap.GetNode("EndGame"), true);
            if (ChallengeMap.Pathfinder.Solution.Count >= 2)
            {
                for (int i = 1; i < ChallengeMap.Pathfinder.Solution.Count; i++)
                {
                    hints.Add("hintnav-" + ((ChallengeMapNode)ChallengeMap.Pathfinder.Solution[i]).name);
                }
                return hints;
            }

            Debug.LogWarning("Could not find next active hint");
            return hints;
        }
    }

    /// <summary>
    /// Sort Hints so that they are ready for traversal (Returns a proper value in ActiveHints)
    /// </summary>
    private void SortChallenges()
    {
        // The flag belongs to this object. Copies made in AddSuccessor start unsorted and sort the
        // shared list again.
        if (!m_sortedChallenges)
        {   //This node has no sorted hints - sort them
            IComparer<ChallengeMapChallenge> ChallengeComp = new ChallengeMapChallenge();
            m_challenges.Sort(ChallengeComp);
            m_sortedChallenges = true;
        }
    }
    #endregion
}
