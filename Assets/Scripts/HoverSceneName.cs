/*
 * Shows a floating name label near the last input position, animated in and out by coroutines on
 * one registered instance. Show records the hovered object and starts _Show, which waits half a
 * second, sets the localized text and eases the label in. Hide cancels every running coroutine,
 * including a pending show, clears the hovered object and fades the label out. Awake registers the
 * instance, stores its starting depth and hides it at once.
 */
using UnityEngine;
using System.Collections;

public class HoverSceneName : MonoBehaviour
{
	public Sprite m_holderSprite;
	public PixelCorrectSpriteText m_spriteText;
	public float m_fadeInTime = 0.25f;
	public float m_fadeOutTime = 0.25f;
	public Vector3 m_hoverOffset;
	
	private static HoverSceneName m_instance;
	/// <summary>
	/// Only its z is used, as the depth the label always keeps.
	/// </summary>
	private static Vector3 m_originalPosition;
	private static GameObject m_hoveredObject;

	public static GameObject HoveredObject
	{
		get { return m_hoveredObject; }
	}
	
	public static void Show( string nodeName, GameObject hoveredObject )
	{
		m_hoveredObject = hoveredObject;
		// Show does not stop earlier coroutines, so a second Show before any Hide runs alongside
		// the first.
		m_instance.StartCoroutine( _Show( nodeName ) );
	}
	
	public static void Hide()
	{
		m_instance.StopAllCoroutines();
		m_hoveredObject = null;
		m_instance.StartCoroutine( _Hide() );
	}
	
	private void Awake( )
	{
		HoverSceneName.m_instance = this;
		m_originalPosition = HoverSceneName.m_instance.transform.position;
		HoverSceneName.Hide();
	}
	
	private static IEnumerator _Show( string nodeName )
	{
		yield return new WaitForSeconds( 0.5f ); // allow plenty of time to mouse over a few gameobjects
		
		m_instance.m_spriteText.Text = LocalText.Get( Stringx.InterpretEscapeStrings( nodeName ) );
		Vector2 lastInputPosition = HybridInput.LastInputPosition;
		Vector3 destPos = new Vector3( lastInputPosition.x, lastInputPosition.y, m_originalPosition.z ) + m_instance.m_hoverOffset;
		// The label rises from half the offset below its target; for example, an offset y of 20
		// starts it 10 below.
		Vector3 startPos = destPos - new Vector3( 0, m_instance.m_hoverOffset.y / 2.0f, 0 ) ;
		
		float startTime = Time.time;
		float t = 0;
		while ( t < 1.0f ) 
		{
			// A zero fade time divides to infinity, or to NaN in the first frame, which the clamp
			// turns into 1, so the label jumps straight to its end state.
			t = (Time.time - startTime) / m_instance.m_fadeInTime;
			if ( !(t <= 1.0f) ) 
				t = 1.0f;
			
			m_instance.transform.position
				= new Vector3( Mathfx.Berp( startPos.x, destPos.x, t )
			              	   , Mathfx.Berp( startPos.y, destPos.y, t )
			              	   , m_originalPosition.z );
			m_instance.transform.localScale = new Vector3( Mathfx.Berp(0.8f, 1f, t), Mathfx.Berp(0.8f, 1f, t), 1f );
			
			Color oldColor = m_instance.m_holderSprite.gameObject.renderer.material.color;
			// The holder fades up to half opacity while the text reaches full opacity.
			m_instance.m_holderSprite.gameObject.renderer.material.color = new Color( oldColor.r, oldColor.g, oldColor.b, t * 0.5f );
			m_instance.m_spriteText.gameObject.renderer.material.color = new Color( 1f, 1f, 1f, t );
			
			yield return 0;
		}
	}
	
	private static IEnumerator _Hide()
	{
		Vector3 startPos = m_instance.transform.position;
		// Slides down by half the offset while the scale shrinks back to 0.8 and both sprites fade
		// out.
		Vector3 destPos = startPos - new Vector3( 0, m_instance.m_hoverOffset.y / 2.0f, 0 );
		
		float startTime = Time.time;
		float t = 0;
		while ( t < 1.0f ) 
		{
			t = (Time.time - startTime) / m_instance.m_fadeOutTime;
			if ( !(t <= 1.0f) ) 
				t = 1.0f;
			
			m_instance.transform.position
				= new Vector3( Mathf.Lerp( startPos.x, destPos.x, t )
			              	   , Mathf.Lerp( startPos.y, destPos.y, t )
			              	   , m_originalPosition.z );
			m_instance.transform.localScale = new Vector3( Mathf.Lerp(1f, 0.8f, t), Mathf.Lerp(1f, 0.8f, t), 1f );
			
			Color oldColor = m_instance.m_holderSprite.gameObject.renderer.material.color;
			m_instance.m_holderSprite.gameObject.renderer.material.color = new Color( oldColor.r, oldColor.g, oldColor.b, 0.5f - t * 0.5f );
			m_instance.m_spriteText.gameObject.renderer.material.color = new Color( 1f, 1f, 1f, 1f - t );
			
			yield return 0;
		}
		
		// Parks the label at y 5000 once the fade ends.
		m_instance.transform.position = new Vector3( 0f, 5000f, 0f );
	}
}
