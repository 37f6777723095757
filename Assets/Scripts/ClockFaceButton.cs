/*
 * Fades this object's overlay renderers in while the pointer hovers it and the parent puzzle is
 * active and not swapping targets, and fades them out otherwise. A tap is passed on to the parent
 * puzzle's HitTarget, which judges the pendulum's angle.
 */
using UnityEngine;


public class ClockFaceButton : MonoBehaviour 
{
	[SerializeField] private ClockParentPuzzle m_parentPuzzle;
	
	[SerializeField] protected Renderer[] m_renderer;

	[SerializeField] protected float m_heatSpeed = 4.0f;
	[SerializeField] protected float m_coolSpeed = 2.0f;
	[SerializeField] protected Color m_overrideColour = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{

		if ( m_parentPuzzle.Active && (HybridInput.LastHovered == this.gameObject) && m_parentPuzzle.IsBusy() == false )
		{
			for ( int i=0; i<m_renderer.Length; i++ )
			{
				m_renderer[i].enabled = true;
				Color tColor = m_renderer[i].material.color;
				// Alpha rises by m_heatSpeed per second up to the override alpha: with 4 and 0.5,
				// a clear overlay reaches full strength after 0.125 s.
				tColor.a = Mathf.Min( m_overrideColour.a, tColor.a + m_heatSpeed*Time.deltaTime );
				m_renderer[i].material.color = tColor;
				
				
			}
		}
		else
		{
			for ( int i=0; i<m_renderer.Length; i++ )
			{
				Color tColor = m_renderer[i].material.color;
				tColor.a = Mathf.Max( 0.0f, tColor.a - m_coolSpeed*Time.deltaTime );			
				m_renderer[i].material.color = tColor;
				
				// The exact zero test works because Mathf.Max clamps alpha to 0.0f, and the hover
				// branch turns the renderer back on.
				if ( tColor.a == 0.0f )
				{
					m_renderer[i].enabled = false;	
				}
			}
			
		}
		
	}
	
	public void OnInputDown()
	{
		if ( m_parentPuzzle.Active == false && m_parentPuzzle.IsBusy() == false )
		{
			return;
		}
		
		m_parentPuzzle.HitTarget();
	}
}
