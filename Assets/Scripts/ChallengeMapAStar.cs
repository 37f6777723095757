using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// When goals are evaluated, any popped node with an active challenge makes itself the goal. The
/// search then stops at the first such node it pops instead of at AGoalNode.
/// </summary>
public class ChallengeMapAStar : AStar
{
    /// <summary>
    /// Creates an instance of the astar system
    /// </summary>
    public ChallengeMapAStar()
    {
        FOpenList = new Heap();
        FClosedList = new Heap();
        FSuccessors = new List<AStarNode>();
        FSolution = new List<AStarNode>();
    }
    /// <summary>
    /// Goal evaluation is on for the base-class entry point.
    /// </summary>
    public override void FindPath(AStarNode AStartNode, AStarNode AGoalNode)
    {
        FindPath(AStartNode, AGoalNode, true);
    }
    public void FindPath(AStarNode AStartNode, AStarNode AGoalNode, bool EvaluateGoal = true)
    {
        FStartNode = AStartNode;
        FStartNode.GoalNode = AGoalNode;

        // Clear any data
        FOpenList.Clear();
        FClosedList.Clear();
        FSuccessors.Clear();
        FSolution.Clear();

        // Push start node into the open list
        FOpenList.Add(FStartNode);
        while (FOpenList.Count > 0)
        {
            // Pop the best node (the one with the lowest f)
            AStarNode node = (AStarNode)FOpenList.Pop();

            // Every node searched must be a ChallengeMapNode, or this cast throws.
            if (EvaluateGoal)
            {
                //Re-evaluate whether this node should become the goal
                ((ChallengeMapNode)node).EvaluateGoal();
            }

            // Check if it's a goal node
            if (node.IsGoal())
            {
                // It's a goal node, generate the solution
                while (!node.IsSameState(FStartNode))
                {
                    FSolution.Add(node);
                    node = node.Parent;
                }

                // Insert the start state
                FSolution.Add(FStartNode);

                // Reverse the list to make it easy to read
                FSolution.Reverse();
                break;
            }

            // Generate the sucessors
            node.GetSuccessors(FSuccessors);

            // Check each successor
            foreach (AStarNode node2 in FSuccessors)
            {
                // Successors are new objects, so matching against the open and closed lists goes
                // by IsSameState and not by reference. Each scan is linear in the list size.
                AStarNode openNode = null;

                // Is the node in the open list?
                foreach (AStarNode open in FOpenList)
                {
                    if (node2.IsSameState(open))
                    {
                        openNode = open;
                        break;
                    }
                }

                // If it is, is it better than what we have?
                if (openNode != null && node2.TotalCost > openNode.TotalCost)
                {
                    // Not better
                    continue;
                }

                AStarNode closedNode = null;
                // Is the node in the closed list?
                foreach (AStarNode closed in FClosedList)
                {
                    if (node2.IsSameState(closed))
                    {
                        closedNode = closed;
                        break;
                    }
                }

                // If it is, is it better than what we have?
                if (closedNode != null && node2.TotalCost > closedNode.TotalCost)
                {
                    // Not better
                    continue;
                }

                // Since we are here, it's either not in the open list, not in
                // the closed list or it's better
                FOpenList.Remove(openNode);
                FClosedList.Remove(closedNode);
                FOpenList.Push(node2);
            }

            // Push the current node into the close list
            FClosedList.Add(node);
        }
    }
}
