/*
 * Deserialises the world graph from the "map" XML text resource into a static WorldMap and exposes
 * its nodes for A* search. Each WorldNode has grid coordinates and named paths. A path is open
 * when its highest-index enabled metastate is unlocked. A metastate is enabled when all of its
 * named StateBool variables check true. During search, GetSuccessors builds fresh copies of open
 * neighbours at cost plus one, skipping the parent, and Calculate estimates the straight-line
 * distance to the goal.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

[XmlRoot("world")]
public class WorldMap
{
    public static WorldMap s_instance;

    [XmlArray("map"), XmlArrayItem("node")]
    public List<WorldNode> m_nodes;

    public static void Load(string path)
    {
        TextAsset mapFile = (Resources.Load("map") as TextAsset);
        XmlSerializer ser = new XmlSerializer(typeof(WorldMap));
        // Replaces any earlier instance. If the resource is missing, mapFile is null and reading
        // .text throws.
        s_instance = ser.Deserialize(new StringReader((string)mapFile.text)) as WorldMap;
    }

    public static WorldNode GetNode(string Name)
    {
        // Before Load runs, every lookup yields null.
        if (s_instance == null)
        {
            return null;
        }
        // This is a linear scan with an exact, case-sensitive match that returns the first hit.
        // IsSameState compares names ignoring case.
        foreach (WorldNode node in s_instance.m_nodes)
        {
            if (node.name == Name)
            {
                return node;
            }
        }
        return null;
    }

    public static WorldMap Map
    {
        get { return s_instance; }
    }
}

[XmlType("node")]
public class WorldNode : AStarNode
{       
    [XmlAttribute("name")]
    public string name = null;

    [XmlAttribute("x")]
    public int x;

    [XmlAttribute("y")]
    public int y;

    [XmlArray("paths"), XmlArrayItem("path")]
    public List<WorldPath> m_paths;        

    public WorldNode() { }

    public WorldNode(AStarNode AParent, AStarNode AGoalNode, double ACost, int AX, int AY)
        : base(AParent, AGoalNode, ACost)
    {
        x = AX;
        y = AY;
    }

    private void AddSuccessor(List<AStarNode> ASuccessors)
    {
        for(int i = 0; i < m_paths.Count; ++i)
        {
            if (m_paths[i].PathIsOpen == false)
            {
                continue;
            }

            // Every path name must match a node, or target is null and the next line throws.
            WorldNode target = WorldMap.GetNode(m_paths[i].name);
            // Each step costs exactly 1 whatever the distance. The copy shares the target's path
            // list rather than cloning it.
            WorldNode newState = new WorldNode(this, GoalNode, Cost + 1, target.x, target.y);
            newState.name = target.name;
            newState.m_paths = target.m_paths;

            // Skips an immediate step back. In A to B, the successors of B omit A, but A can still
            // reappear deeper in the search.
            if (!newState.IsSameState(Parent))
            {
                ASuccessors.Add(newState);
            }
        }
    }

    public override bool IsSameState(AStarNode ANode)
    {
        if (ANode == null)
        {
            return false;
        }

        // Names compare ignoring case, so "Cave" equals "cave". A non-WorldNode argument throws on
        // the cast.
        return String.Compare(((WorldNode)ANode).name, name, true) == 0;
    }

    public override void Calculate()
    {
        if (GoalNode != null)
        {
            double xDiff = x - ((WorldNode)GoalNode).x;
            double yDiff = y - ((WorldNode)GoalNode).y;
            // For example, a node at (3, 4) with the goal at (0, 0) gives sqrt(9 + 16) = 5.
            GoalEstimate = Mathf.Sqrt((float)((xDiff * xDiff) + (yDiff * yDiff)));
        }
        else
        {
            GoalEstimate = 0;
        }
    }

    public override void GetSuccessors(List<AStarNode> ASuccessors)
    {
        ASuccessors.Clear();
        AddSuccessor(ASuccessors);
	}

    public override void PrintNodeInfo()
    {
        string pathString = String.Empty;
        foreach (WorldPath path in m_paths)
        {
            pathString += "Path: " + path.name + "\n";
            // Metastates are printed last to first, the same order PathIsOpen checks them in.
            for (int j = path.m_metastates.Count - 1; j >= 0; j--)
            { 
                pathString += "  Metastate: " + path.m_metastates[j].index + " (" 
                    + path.m_metastates[j].locked + ") Enabled: " + path.m_metastates[j].Enabled + "\n";
                for (int i = 0; i < path.m_metastates[j].m_statevarsnames.Count; i++)
                {
                    pathString += "    StateVar: " + path.m_metastates[j].m_statevarsnames[i] + " > " + path.m_metastates[j].m_statevars[i].Check() 
                        + "\n";
                }
            }
        }
        string parentName = "null";
        if (Parent != null)
        {
            parentName = ((WorldNode)Parent).name;
        }
        Debug.Log("Name: " + name + " Parent: " + parentName + "\nX: " + x + " Y: " + y + "\nCost: " + Cost + " Est: "
            + GoalEstimate + " Total: " + TotalCost + "\n" + pathString);
	}

    public override int CompareTo(object obj)
    {
        // The other node's total is compared against this one's, so the order is reversed. With
        // this = 2 and other = 5, the result is 1, so the lower-cost node compares as greater.
        return ((WorldNode)obj).TotalCost.CompareTo(TotalCost);
    }
    
    public void EvaluateGoal()
    {
        // A location with a challenge becomes its own goal, which makes Calculate estimate 0 for
        // it.
        if (ChallengeGraph.GetChallengeForLocation(name) != null)
        {
            GoalNode = this;
        }
    }
}

[XmlType("path")]
public class WorldPath
{
    [XmlAttribute("name")]
    public string name = null;

    [XmlArray("metastates"), XmlArrayItem("metastate")]
    public List<WorldStates> m_metastates;

    public bool PathIsOpen
    {
        get
        {
            // A path with no metastates is always open.
            if (m_metastates.Count == 0)
            {
                return true;
            }
            // The highest-index enabled metastate decides. For example, with [0 enabled unlocked,
            // 1 enabled locked] the path is closed. If no metastate is enabled, the path is
            // closed.
            for (int i = m_metastates.Count - 1; i >= 0; --i)
            {
                if(m_metastates[i].Enabled)
                {
                    return !m_metastates[i].locked;
                }
            }
            return false;
        }
    }
}

[XmlType("metastate")]
public class WorldStates
{
    [XmlAttribute("index")]
    public int index;

    [XmlAttribute("locked")]
    public bool locked;

    [XmlArray("statevars"), XmlArrayItem("statevar")]
    public List<string> m_statevarsnames;
    /// <summary>
    /// Checkers are built lazily from the names on the first Enabled read.
    /// </summary>
    public List<StateVariableChecker> m_statevars;

    public bool Enabled
    {
        get
        {
            // A count mismatch rebuilds the whole list. Each name must resolve to a StateBool, or
            // the cast throws.
            if (m_statevarsnames.Count != m_statevars.Count)
            {
                m_statevars.Clear();
                for (int i = 0; i < m_statevarsnames.Count; i++)
                {
                    StateBool sVar = (StateBool)StateManager.FindVariable(m_statevarsnames[i]);
                    m_statevars.Add(new StateVariableChecker(sVar));
                }
            }

            // With no state variables, the metastate is always enabled.
            for (int i = 0; i < m_statevars.Count; i++)
            {
                if (m_statevars[i].Check() == false)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
