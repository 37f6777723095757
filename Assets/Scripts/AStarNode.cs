using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// A search state for AStar. Cost is g (the cost of the route from the start), GoalEstimate is h
/// (the estimate of the rest of the way, worked out by Calculate when first read after the node
/// or its goal changed) and TotalCost is f = g + h. Subclasses say which nodes are the same state,
/// what the successors are and how far the goal is.
/// </summary>
public class AStarNode : IComparable
{
	// Data ---

	private AStarNode m_goalNode;
	private double m_cost;
	private double m_goalEstimate;
	private bool m_estimateStale = true;

	// Constructors ---

	public AStarNode()
	{
	}

	public AStarNode(AStarNode AParent, AStarNode AGoalNode, double ACost)
	{
		Parent = AParent;
		m_goalNode = AGoalNode;
		m_cost = ACost;
	}

	// Properties ---

	/// <summary>
	/// The node this one was reached from; null for a start node.
	/// </summary>
	[XmlIgnore]
	public AStarNode Parent { get; private set; }

	[XmlIgnore]
	public AStarNode GoalNode
	{
		get { return m_goalNode; }
		set
		{
			m_goalNode = value;
			m_estimateStale = true;
		}
	}

	/// <summary>
	/// g(x): the cost from the start to this node.
	/// </summary>
	[XmlIgnore]
	public virtual double Cost
	{
		get { return m_cost; }
		set { m_cost = value; }
	}

	/// <summary>
	/// h(x): the estimate from this node to the goal. It is calculated lazily, because a subclass
	/// constructor sets the node's position only after this class's constructor has run.
	/// </summary>
	[XmlIgnore]
	public virtual double GoalEstimate
	{
		get
		{
			if (m_estimateStale) {
				m_estimateStale = false;
				Calculate();
			}
			return m_goalEstimate;
		}
		set
		{
			m_goalEstimate = value;
			m_estimateStale = false;
		}
	}

	/// <summary>
	/// f(x) = g(x) + h(x), which orders the open list.
	/// </summary>
	public virtual double TotalCost
	{
		get { return Cost + GoalEstimate; }
	}

	// Methods ---

	public virtual bool IsGoal()
	{
		return IsSameState(GoalNode);
	}

	/// <summary>
	/// Whether the two nodes stand for the same place; by default only the same node does.
	/// </summary>
	public virtual bool IsSameState(AStarNode ANode)
	{
		return ReferenceEquals(this, ANode);
	}

	/// <summary>
	/// Sets GoalEstimate. Without knowledge of the space the estimate is 0.
	/// </summary>
	public virtual void Calculate()
	{
		GoalEstimate = 0;
	}

	/// <summary>
	/// Fills the list with the nodes reachable in one step, each with this node as its parent.
	/// </summary>
	public virtual void GetSuccessors(List<AStarNode> ASuccessors)
	{
		ASuccessors.Clear();
	}

	public virtual void PrintNodeInfo()
	{
		Debug.Log("Cost: " + Cost + " Est: " + GoalEstimate + " Total: " + TotalCost);
	}

	/// <summary>
	/// Reversed order: the node with the lower TotalCost compares greater, so it is the one the
	/// Heap pops first.
	/// </summary>
	public virtual int CompareTo(object obj)
	{
		return ((AStarNode)obj).TotalCost.CompareTo(TotalCost);
	}
}
