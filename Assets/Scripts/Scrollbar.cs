using UnityEngine;

[AddComponentMenu("GUI/Scrollbar")]
public class Scrollbar : MonoBehaviour
{
	// Dragging related.
	protected bool m_dragging;
	
	// The current value of the scrollbar, from [0, 1].
	protected float m_value;
	
	// The minimum position of the slider.
	public Transform m_minSliderPosition;
	
	// The maximum position of the slider.
	public Transform m_maxSliderPosition;
	
	// The slider handle.
	public Transform m_slider;
	
	// Gets or sets the current position of the scrollbar slider.
	public float Value {
		get {
			return m_value;
		}
		set {
			m_value = Mathf.Clamp01(value);
			m_slider.position = Vector3.Lerp(m_minSliderPosition.position, m_maxSliderPosition.position, m_value);
		}
	}

	// Moves the scrollbar slider to a particular position.
	protected void OnInputDown(Vector2 position)
	{
		m_dragging = true;
		
		// The slider axis is projected in 2D, so the z components are ignored. A click halfway
		// along the axis yields 0.5; clicks beyond either end are clamped by Value.
		Vector2 axis = (m_maxSliderPosition.position - m_minSliderPosition.position);
		Vector2 normal = axis.normalized;
		Vector2 click = position - (Vector2) m_minSliderPosition.position;
		Value = Vector2.Dot(normal, click) / axis.magnitude;
	}

	protected void Update()
	{
		// Dragging ends as soon as the input reports no drag, even if the drag never began on the
		// slider.
		if (m_dragging && !HybridInput.Dragging) {
			m_dragging = false;
		}
		
		// Handle dragging.
		if (m_dragging) {
			Vector2 position = HybridInput.LastInputPosition;
			Vector2 normal = (m_maxSliderPosition.position - m_minSliderPosition.position);
			Vector2 click = position - (Vector2) m_minSliderPosition.position;
			// This equals dot(axis normal, click) divided by the axis length, the same projection
			// that OnInputDown uses.
			Value = Vector2.Dot(normal.normalized, click.normalized) * click.magnitude / normal.magnitude;
		}
	}
}
