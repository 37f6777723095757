/*
 * Drives one indicator light of the door puzzle. Its lit state lives in a persisted StateBool, and
 * coroutines fade the renderer's alpha between 0 and 0.5 with a fixed grey colour.
 * DoorParentPuzzle turns lights on through Win and asks for resets through ResetWin, which takes
 * effect in the next Update.
 */
using System.Collections;
using UnityEngine;

public class DoorLight : MonoBehaviour
{
	/// <summary>
	/// Seconds for _Show to raise alpha from 0 to 0.5; with 0.45, alpha is 0.25 after 0.225 s.
	/// </summary>
	public float m_fadeInTime = 0.45f;
	public float m_fadeOutTime = 0.45f;
    
	[SerializeField] private StateBool m_isWinStateVar;

    /// <summary>
    /// Set by ResetWin and consumed by the next Update.
    /// </summary>
    private bool m_mustResetWin;

    public bool Win
    {
        get
        {
            return m_isWinStateVar.Value;
        }
        // Setting true starts the fade-in; setting false on a lit light starts the fade-out.
        set
        {
            bool wasWin = m_isWinStateVar.Value;
            m_isWinStateVar.Value = value;
            if (wasWin && !value)
            {
                StartCoroutine(_Hide());
            }
            UpdateWin();
        }
    }

    public void Awake()
    {
        // Every light starts by fading dark; Start then fades it in if the persisted value is
        // already true.
        StartCoroutine(_Hide());
    }

	private void Start()
	{
        UpdateWin();
	}

    private void Update()
    {
        if (m_mustResetWin)
        {
            // Only a lit light is cleared and faded out; the request flag is dropped either way.
            if (m_isWinStateVar.Value)
            {
                m_isWinStateVar.Value = false;
                StartCoroutine(_Hide());
            }
            m_mustResetWin = false;
        }
    }

	private void UpdateWin()
	{
		
		// Only starts a fade-in; a false value does nothing here, so fading out is left to the Win
		// setter and Update.
		if (Win)
        {
			StartCoroutine (_Show ());
        }
	}

    public void ResetWin()
    {
        m_mustResetWin = true;
    }

	IEnumerator _Show()
	{
        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            t = (Time.time - startTime) / m_fadeInTime;
            // Written as !(t <= 1) so that a NaN from a zero fade time at zero elapsed time also
            // becomes 1 and ends the loop.
            if (!(t <= 1))
                t = 1;
			gameObject.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, t * 0.5f);
            yield return 0;
        }
    }

	IEnumerator _Hide()
	{
        float startTime = Time.time;
        float t = 0;
        while (t < 1)
        {
            t = (Time.time - startTime) / m_fadeOutTime;
            if (!(t <= 1))
                t = 1;
			gameObject.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f - t * 0.5f);
            yield return 0;
        }
    }
}
