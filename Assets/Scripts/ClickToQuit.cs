/*
 * Logs and quits the application when OnInputDown is called on this object.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
[AddComponentMenu("GUI/Click to Quit")]
public class ClickToQuit : MonoBehaviour
{
	private void OnInputDown(Vector2 position)
	{
		Debug.Log("Quitting...");
		Application.Quit();
	}
}
