/*
 * Implements one answer tile of the door puzzle. While the puzzle is active and not swapping,
 * hovering raises the alpha of its highlight renderers, and otherwise the alpha decays until the
 * renderers are disabled. A persisted StateBool holds whether the tile was answered correctly and
 * shows the win sprite. A wrong answer plays a sound and briefly fades in the wrong sprite.
 * Presses go to DoorParentPuzzle.TilePressed, and resets are deferred to Update.
 */
using UnityEngine;
using System.Collections;

public class DoorTile : MonoBehaviour
{
	[SerializeField] private DoorParentPuzzle m_parentPuzzle;
    [SerializeField] private StateBool m_tileStateBool;
    [SerializeField] private TaggedText m_question;
    [SerializeField] protected Renderer[] m_renderer;
    [SerializeField] private GameObject m_wrongSprite;
    [SerializeField] private GameObject m_winSprite;

    [SerializeField]
    public AudioClip CorrectSound;
    public AudioClip IncorrectSound;
    private bool SoundsActive;

    private bool m_mustResetWin;

	/// <summary>
	/// Alpha per second while hovered; with 4 and an override alpha of 0.5, the glow goes from 0 to
	/// full in 0.125 s, and cooling at 2 takes 0.25 s.
	/// </summary>
	[SerializeField] protected float m_heatSpeed = 4f;
	[SerializeField] protected float m_coolSpeed = 2f;
	[SerializeField] protected Color m_overrideColour = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	
    public float m_fadeInTime = 0.05f;
    public float m_fadeOutTime = 0.45f;

    protected void Awake()
    {
        // The wrong sprite starts by fading out, and the win sprite starts hidden until UpdateWin
        // shows it.
        StartCoroutine(_HideWrong());
        m_winSprite.renderer.enabled = false;
    }

    private void Start()
    {
        // Sounds are off for this first UpdateWin, so a win restored from state shows its sprite
        // without playing CorrectSound.
        SoundsActive = false;

        UpdateWin();

        SoundsActive = true;
    }

    protected void Update()
    {
		// Glow only for the tile under the pointer, while the puzzle is active, the tile is not
		// won and no swap is running.
		if (m_parentPuzzle.Active && HybridInput.LastHovered == gameObject && !IsWin() && !m_parentPuzzle.IsSwappingTile)
        {
            for (int i = 0; i < m_renderer.Length; i++)
            {
                m_renderer[i].enabled = true;
                Color col = m_renderer[i].material.color;
                // Alpha is capped at the override colour's alpha.
                col.a = Mathf.Min(m_overrideColour.a, col.a + m_heatSpeed * Time.deltaTime);
                m_renderer[i].material.color = col;
            }
        }
        else
        {
            for (int i = 0; i < m_renderer.Length; i++)
            {
                Color col = m_renderer[i].material.color;
                col.a = Mathf.Max(0, col.a - m_coolSpeed * Time.deltaTime);
                m_renderer[i].material.color = col;
                // Disabling at exactly zero works because Mathf.Max clamps the alpha to 0.
                if (col.a == 0)
                {
                    m_renderer[i].enabled = false;
                }
            }
        }
        // The reset runs here rather than in ResetWin.
        if (m_mustResetWin)
        {
            // Only a won tile is cleared and loses its win sprite; the request flag is dropped
            // either way.
            if (IsWin())
            {
                m_tileStateBool.Value = false;
                m_winSprite.renderer.enabled = false;
            }
            m_mustResetWin = false;
        }
    }

	public void OnInputDown()
	{
		// Won tiles and presses during a swap or while the puzzle is inactive are ignored.
		if (!m_parentPuzzle.Active || IsWin() || m_parentPuzzle.IsSwappingTile)
			return;
		m_parentPuzzle.TilePressed(this);
	}

	public string GetText()
	{
		return m_question.text;
	}

	public void SetWin()
    {
        m_tileStateBool.Value = true;
        UpdateWin();
    }

    public void ResetWin()
    {
        m_mustResetWin = true;
    }

    /// <summary>
    /// Called from Start with sounds off and from SetWin, where CorrectSound plays.
    /// </summary>
    private void UpdateWin()
    {
        if (m_tileStateBool.Value)
        {
            m_winSprite.renderer.enabled = true;
        }
        if (SoundsActive)
        {
            AudioManager.PlaySFX(CorrectSound);
        }
    }

	public bool IsWin()
	{
        return m_tileStateBool.Value;
	}

	IEnumerator _ShowWrong()
	{
		float startTime = Time.time;
		float t = 0;
		while(t < 1)
		{
			t = (Time.time - startTime) / m_fadeInTime;
			if (!(t <= 1))
				t = 1;
			// Fades the wrong sprite up to alpha 0.5 over m_fadeInTime.
			m_wrongSprite.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, t * 0.5f);
			yield return 0;
		}
	}

	IEnumerator _HideWrong()
	{
		float startTime = Time.time;
		float t = 0;
		while(t < 1)
		{
			t = (Time.time - startTime) / m_fadeOutTime;
			if (!(t <= 1))
				t = 1;
			m_wrongSprite.renderer.material.color = new Color(0.5f, 0.5f, 0.5f, 0.5f - t * 0.5f);
			yield return 0;
		}
	}

    public void DoWrong()
    {
        StartCoroutine(_DoWrong());
    }

	/// <summary>
	/// Plays IncorrectSound, fades in over 0.05 s, holds for 1.5 s, then fades out over 0.45 s with
	/// the default times.
	/// </summary>
	IEnumerator _DoWrong()
	{
        if (SoundsActive)
        {
            AudioManager.PlaySFX(IncorrectSound);
        }
		yield return StartCoroutine (_ShowWrong());
		yield return new WaitForSeconds(1.5f);
		yield return StartCoroutine(_HideWrong());
    }
}
