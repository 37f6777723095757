/*
 * Walks up from t through its ancestors, not t itself. It returns parentName at the first ancestor
 * with that name, and an empty string otherwise.
 */
using UnityEngine;

public class GameObjectUtils : MonoBehaviour {
	public static string FindTransformRoot(GameObject g, string parentName = "") { return FindTransformRoot(g.transform, parentName); }
	public static string FindTransformRoot(Transform t, string parentName = "") {
		Transform thisT = t;
		while (thisT.parent != null) {
			if (thisT.parent != null) {
				thisT = thisT.parent;
				if (thisT.name == parentName) {
					return parentName;
				}
			}
			else {
				break;
			}
		}
		if (thisT.parent != null) {
			return thisT.name;
		}
		return string.Empty;
	}
}
