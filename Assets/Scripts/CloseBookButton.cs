/*
 * Closes the book by setting Book.Open to false on input release.
 */
using UnityEngine;

[AddComponentMenu("GUI/Close Book Button")]
public class CloseBookButton : MonoBehaviour 
{
	protected void OnInputUp() 
	{
		Book.Open = false;
	}
}
