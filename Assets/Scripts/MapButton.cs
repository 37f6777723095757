/*
 * Toggles the map open or closed on each press.
 */
using UnityEngine;

[AddComponentMenu("GUI/Map Button")]
public class MapButton : MonoBehaviour {

	public void OnButtonPressed () {
		Map.Open = !Map.Open;
	}
}
