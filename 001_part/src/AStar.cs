using System.Collections.Generic;

/// <summary>
/// A* search over AStarNode states. FindPath leaves in Solution the cheapest route from the start
/// to a goal, start and goal included, or an empty list when no goal can be reached. Open nodes
/// are taken in TotalCost order, so a good estimate finds the goal early; the search then goes on
/// only through nodes still cheaper than the route found, so the route is the cheapest one even
/// when the estimate overshoots.
/// </summary>
public class AStar
{
	// Data ---

	protected AStarNode FStartNode;
	protected Heap FOpenList;
	protected Heap FClosedList;
	protected List<AStarNode> FSuccessors;
	protected List<AStarNode> FSolution;

	// Constructors ---

	public AStar()
	{
		FOpenList = new Heap();
		FClosedList = new Heap();
		FSuccessors = new List<AStarNode>();
		FSolution = new List<AStarNode>();
	}

	// Properties ---

	/// <summary>
	/// The route found by the last FindPath, from the start to the goal.
	/// </summary>
	public List<AStarNode> Solution
	{
		get { return FSolution; }
	}

	// Methods ---

	public virtual void FindPath(AStarNode AStartNode, AStarNode AGoalNode)
	{
		FOpenList.Clear();
		FClosedList.Clear();
		FSuccessors.Clear();
		FSolution.Clear();

		FStartNode = AStartNode;
		if (FStartNode == null) {
			return;
		}
		FStartNode.GoalNode = AGoalNode;

		AStarNode best = null;
		FOpenList.Add(FStartNode);
		while (FOpenList.Count > 0) {
			AStarNode node = FOpenList.Pop();

			// Costs only grow along a route, so a node that already costs as much as the route
			// found cannot lead to a cheaper one.
			if (best != null && node.Cost >= best.Cost) {
				continue;
			}
			if (node.IsGoal()) {
				best = node;
				continue;
			}

			node.GetSuccessors(FSuccessors);
			foreach (AStarNode successor in FSuccessors) {
				if (best != null && successor.Cost >= best.Cost) {
					continue;
				}
				// A state already reached at no greater cost is not worth another visit.
				AStarNode openNode = Find(FOpenList, successor);
				if (openNode != null && openNode.Cost <= successor.Cost) {
					continue;
				}
				AStarNode closedNode = Find(FClosedList, successor);
				if (closedNode != null && closedNode.Cost <= successor.Cost) {
					continue;
				}
				FOpenList.Remove(openNode);
				FClosedList.Remove(closedNode);
				FOpenList.Push(successor);
			}
			FClosedList.Add(node);
		}

		if (best != null) {
			AStarNode step = best;
			while (step != null && !step.IsSameState(FStartNode)) {
				FSolution.Add(step);
				step = step.Parent;
			}
			FSolution.Add(FStartNode);
			FSolution.Reverse();
		}
	}

	private static AStarNode Find(Heap AList, AStarNode ANode)
	{
		foreach (AStarNode node in AList) {
			if (ANode.IsSameState(node)) {
				return node;
			}
		}
		return null;
	}
}
