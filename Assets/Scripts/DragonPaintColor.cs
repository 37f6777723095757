using UnityEngine;

/// <summary>
/// A paint colour's hotspot: a tap makes its colour the dragon's brush.
/// </summary>
public class DragonPaintColor : MonoBehaviour
{
	[SerializeField] DragonPaintController m_controller;
	/// The colour picked; not 0, which the sections take as unpainted.
	[SerializeField] int m_color = 1;

	void OnInputDown()
	{
		m_controller.BrushColor = m_color;
	}
}
