/*
 * Holds the renderers used as a glow highlight and switches them off both on Start and every time
 * the component is enabled. CanGlow only stores a flag that other GUI scripts set.
 */
using UnityEngine;

[AddComponentMenu("GUI/Hover Glow")]
public class HoverGlow : MonoBehaviour
{
	[SerializeField]
	protected Renderer[] m_renderer;
		
	[SerializeField]
	protected float m_heatSpeed = 4;
	
	[SerializeField]
	protected float m_coolSpeed = 2;
	
	[SerializeField]
	protected bool m_canGlow = true;
	
	[SerializeField]
	protected bool m_UseOverrideColour = false;	
	[SerializeField]
	protected Color m_overrideColour = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	
	/// <summary>
	/// Other scripts write this to allow or block the glow; the setter only stores the value.
	/// </summary>
	public bool CanGlow
	{
		get { return m_canGlow; }
		set { m_canGlow = value; }
	}
	
	protected void Start()
	{
		for (int i = 0; i < m_renderer.Length; i++) {
			m_renderer[i].enabled = false;
		}
	}
	
	protected void OnEnable()
	{
		for (int i = 0; i < m_renderer.Length; i++) {
			m_renderer[i].enabled = false;
		}
	}
}
