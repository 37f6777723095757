// Stand-in for the publisher SDK's upsell screen (UpsellScreen): MoveToNodeThroughPaywall configures it
// with where the player wanted to go and where they came from, then loads its scene. The upsell
// itself sells nothing here.
using UnityEngine;

public static class UpsellScreen
{
	// Data ---

	private const string kSceneName = "Upsell";

	private static string s_targetNode;
	private static string s_returnNode;

	// Properties ---

	public static string SceneName
	{
		get { return kSceneName; }
	}

	/// <summary>
	/// Node to go on to once the full version is owned.
	/// </summary>
	public static string TargetNode
	{
		get { return s_targetNode; }
	}

	/// <summary>
	/// Node to go back to when the player declines.
	/// </summary>
	public static string ReturnNode
	{
		get { return s_returnNode; }
	}

	// Methods ---

	public static void Configure(string targetNode, string returnNode, OptionBool fullVersionOption)
	{
		s_targetNode = targetNode;
		s_returnNode = returnNode;
		Debug.Log("UpsellScreen.Configure: target " + targetNode + ", return " + returnNode);
	}
}
