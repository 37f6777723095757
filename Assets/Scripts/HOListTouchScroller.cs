using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// GameObject that is movable or interactable via touch scroll in any stage
/// </summary>
public class HOListTouchScroller : MonoBehaviour, IInputInterloper
{
	[SerializeField] Transform m_scrolled;

	[SerializeField] float m_moveThreshold;

	/// <summary>
	/// The position given to the contents at which it cannot go any further negative.
	/// </summary>
	[SerializeField] float m_minimum;

	/// <summary>
	/// The position given to the contents at which it cannot go any further positive.
	/// </summary>
	[SerializeField] float m_maximum;

	bool m_movedDuringDrag;
	bool m_dragging = false;

	Vector2 m_lastInputPosition;
	Vector2 m_startInputPosition;

	float m_velocity = 0.0f;
	
	bool IInputInterloper.InputUp(Vector2 inputPosition, GameObject hitObject)
	{
		m_dragging = false;
		// Release speed is the last frame's horizontal delta in input units, which Update then
		// keeps applying as momentum.
		m_velocity = inputPosition.x - m_lastInputPosition.x;
		HybridInput.RegisterInterloper(null);
		gameObject.layer = 0; // reset to show drags outside of this object
		// Returning whether the list actually moved lets a short tap pass through to items instead
		// of being swallowed as a scroll.
		return m_movedDuringDrag;
	}

	bool IInputInterloper.InputDown(Vector2 inputPosition, GameObject hitObject)
	{
		return true;
	}

	bool IInputInterloper.InputDrag(Vector2 inputPosition, GameObject hitObject)
	{
		MoveBy(inputPosition.x - m_lastInputPosition.x);
		// Distance is measured from where the press started, so slow drags still count once their
		// total travel passes the threshold.
		if( (m_startInputPosition - inputPosition).magnitude > m_moveThreshold )
		{
			m_movedDuringDrag = true;
		}
		m_lastInputPosition = inputPosition;
		return true;
	}

	public Coroutine ScrollToShow(Vector3 localPosition)
	{
		// The content is shifted by the negated item x so that item lands at the scroller's
		// origin; for example an item at x 3 moves the content to -3, clamped to the limits.
		return StartCoroutine(MoveTo(-localPosition.x));
	}

	void OnInputDown()
	{
		m_dragging = true;
		gameObject.layer = 2; // capture input while dragging outside of this object
		m_movedDuringDrag = false;
		HybridInput.RegisterInterloper(this);
		m_startInputPosition = HybridInput.LastInputPosition;
		m_lastInputPosition = HybridInput.LastInputPosition;
	}

	/// <summary>
	/// Moves the scrollable object by the specified amount
	/// </summary>
	/// <param name="distance">Distance to move the object by.</param>
	void MoveBy(float distance)
	{
		var pos = m_scrolled.localPosition;
		pos.x += distance;
		// Both drag and momentum go through this clamp, so the content never leaves the minimum to
		// maximum range.
		pos.x = Mathf.Clamp(pos.x, m_minimum, m_maximum);
		m_scrolled.localPosition = pos;
	}

	/// <summary>
	/// Coroutine that slides the the scrollable object towards the destination position with a sinerp easing.
	/// </summary>
	/// <param name="xpos">Destination x position.</param>
	IEnumerator MoveTo(float xpos)
	{
		const float duration = 0.33f;
		xpos = Mathf.Clamp( xpos, m_minimum, m_maximum);

		var initial = m_scrolled.localPosition;
		var target = new Vector3( xpos, initial.y, initial.z);

		float currentTime = 0;
		while(currentTime < duration)
		{
			m_scrolled.localPosition = Vector3.Lerp( initial, target, Mathfx.Sinerp( 0, 1, currentTime/duration));
			// Stops before reaching currentTime equal to duration, so the final frame sits at
			// roughly the eased end point rather than exactly on target.
			yield return 1;
			currentTime += Time.deltaTime;
		}
	}

    /// <summary>
    /// Update this instance. When not dragging, this will behave as though it has momentum that decays.
    /// </summary>
    void Update()
	{
		if( !m_dragging)
		{
			MoveBy(m_velocity);
			// Momentum decays by ten percent per frame, so it depends on frame rate rather than
			// elapsed time.
			m_velocity *= 0.9f;
		}
	}
}
