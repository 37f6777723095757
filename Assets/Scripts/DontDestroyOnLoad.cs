/*
 * Marks this object to survive scene loads, from both Awake and Start.
 */
using UnityEngine;

[AddComponentMenu("Utilities/Don't Destroy On Load")]
public class DontDestroyOnLoad : MonoBehaviour {
	void Awake()
	{
		DoIt();
	}
	
	void Start()
	{
		DoIt();
	}
	
	void DoIt()
	{
		DontDestroyOnLoad(gameObject);
	}
}
