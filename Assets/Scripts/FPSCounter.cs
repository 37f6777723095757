/*
 * Shows frames per second averaged over the last 15 frame times and refreshes the text once every
 * 15 frames.
 */
using UnityEngine;

[RequireComponent(typeof(GUIText))]
[AddComponentMenu("Utilities/FPS Counter")]
public class FPSCounter : MonoBehaviour
{
	private int p;
	private float[] times = new float[15];
	
	void Start()
	{
		transform.position = new Vector3(1, 1, 0);
	}

	void Update()
	{
		times[p] = Time.deltaTime;

		p = (p + 1) % times.Length;
		if (p != times.Length - 1)
			return;
		
		float t = 0;
		for (int f = 0; f < times.Length; f++)
			t += times[f];

		// For example, 15 frames totalling 0.5 s average 0.0333 s, shown as 30.
		guiText.text = "FPS: " + Mathf.Round(1 / (t / times.Length));
	}
}
