/*
 * Destroys this object once its default clip's length has passed after Start.
 */
using UnityEngine;

[AddComponentMenu("Utilities/Destroy After Animation")]
public class DestroyAfterAnimation : MonoBehaviour {
	void Start()
	{
		Destroy(gameObject, animation.clip.length);
	}
}
