using System.Collections.Generic;

/// <summary>
/// A* search over AStarNode states. FindPath leaves in Solution a route from the start to a goal,
/// start and goal included, or an empty list when no goal can be reached. Open nodes are taken in
/// TotalCost order and the search stops at the first goal popped, so the route is the cheapest one
/// only when the estimate never overshoots.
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
		FStartNode = AStartNode;
		FStartNode.GoalNode = AGoalNode;

		FOpenList.Clear();
		FClosedList.Clear();
		FSuccessors.Clear();
		FSolution.Clear();

		FOpenList.Add(FStartNode);
		while (FOpenList.Count > 0) {
			// Pop the best node (the one with the lowest TotalCost)
			AStarNode node = FOpenList.Pop();

			if (node.IsGoal()) {
				// Build the solution from the goal back to the start, then reverse it
				while (!node.IsSameState(FStartNode)) {
					FSolution.Add(node);
					node = node.Parent;
				}
				FSolution.Add(FStartNode);
				FSolution.Reverse();
				break;
			}

			node.GetSuccessors(FSuccessors);
			foreach (AStarNode node2 in FSuccessors) {
				// Successors are new objects, so the open and closed lists are searched by IsSameState.
				AStarNode openNode = null;
				foreach (AStarNode open in FOpenList) {
					if (node2.IsSameState(open)) {
						openNode = open;
						break;
					}
				}
				if (openNode != null && node2.TotalCost > openNode.TotalCost) {
					continue;
				}

				AStarNode closedNode = null;
				foreach (AStarNode closed in FClosedList) {
					if (node2.IsSameState(closed)) {
						closedNode = closed;
						break;
					}
				}
				if (closedNode != null && node2.TotalCost > closedNode.TotalCost) {
					continue;
				}

				// Not in either list, or better than what is there
				FOpenList.Remove(openNode);
				FClosedList.Remove(closedNode);
				FOpenList.Push(node2);
			}

			FClosedList.Add(node);
		}
	}
}
