using UnityEngine;

public interface IInputInterloper
{
	/// <summary>
	/// Function always called when clicked, used for mostly visual updates, and priority settings
	/// if two or more interactions are happening at once.
	/// </summary>
	bool InputUp(Vector2 inputPosition, GameObject hitObject);
	
	/// <summary>
	/// Called when an interaction occurs and this component is activated or is higher than another priority.
	/// </summary>
	bool InputDown(Vector2 inputPosition, GameObject hitObject);
	
	/// <summary>
	/// Called when an interaction occurs and this component is activated or is higher than another priority.
	/// </summary>
	bool InputDrag(Vector2 inputPosition, GameObject hitObject);
}
