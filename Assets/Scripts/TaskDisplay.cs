/*
 * Shows the current challenge's task text, which is blank while the game GUI is hidden, and fades
 * the text in whenever it changes. Update polls every frame and starts a FadeToText coroutine on
 * each change. A fade stops early if the displayed text no longer matches the latest text.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GUI/Task Display")]
public class TaskDisplay : GameGUIItem
{
	public TextMesh m_text;
	public Animation m_animation;
	public float m_fadeTime;
    protected bool m_fadingOut;
	
	protected string m_newText;
	protected Color m_colour;

	protected void Start() {
		// The starting material colour is the target each fade ends on.
		m_colour = renderer.material.color;
	}

	// MonoBehaviours.
	protected override void Update()
	{
		// Poll the current challenge.
		string text = GameGUIManager.Visible ? ChallengeGraph.GetChallenge().Task : string.Empty;

		// Check for new text.
		if (text != m_newText) {
			m_newText = text;
			StartCoroutine(FadeToText(text));
		}
	}

	protected IEnumerator FadeToText(string text)
	{
		if( m_fadingOut )
		{
			yield break;
		}
        Color downColour = Color.clear;
        Color upColour = m_colour;

		if(m_animation != null && text != string.Empty)
		{
			Debug.Log("playing!");
			m_animation.Play();
		}

		m_text.text = m_newText;

		float t = 0.0f;
		while (t < m_fadeTime) {
			// Check if the string changed mid-fade.
			if (m_text.text != m_newText) {
				yield break;
			}

			// Fade in the new text.
			renderer.material.color = Color.Lerp(downColour, upColour, t / m_fadeTime);

			// Yielding before advancing t means the first frame is drawn fully transparent.
			yield return 0;
			t += Time.deltaTime;
		}
		renderer.material.color = m_colour;
	}
}
