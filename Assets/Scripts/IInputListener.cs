/*
 * Up, down and drag callbacks with the position and hit object; unlike IInputInterloper, they
 * return nothing.
 */
using UnityEngine;

public interface IInputListener
{
	void InputUp(Vector2 inputPosition, GameObject hitObject);
	void InputDown(Vector2 inputPosition, GameObject hitObject);
	void InputDrag(Vector2 inputPosition, GameObject hitObject);
}
