/*
 * Singleton skip button that shows or hides itself through static calls and triggers a skip when
 * input is released. Hiding moves the object tree to the Ignore Raycast layer so it cannot be
 * clicked, clears the sprite and turns off any text renderer. Showing reverses this and restores
 * the sprite UV saved in Awake. Sprites fade while the object is active and switch instantly
 * otherwise.
 */
using UnityEngine;
[AddComponentMenu("GUI/Skip Button")]
public class SkipButton : MonoBehaviour {
	//references
	public static SkipButton m_instance = null;
	
	public float m_fadeTime;
	
	protected bool m_enabled;
	
	//sprite data
	protected SpriteUV m_spriteUV;
	
	protected void Awake( ) {
		m_instance = this;
		
		// The UV is saved before Hide clears the sprite, so Show has a value to restore.
		Sprite sprite = GetComponent<Sprite>();
		if( sprite != null ){ 
			m_spriteUV = sprite.m_spriteUV;
		}
		
		Hide( );
	}
	
	public static void Show() {
		m_instance.InstanceShow( );
	}
	
	public static void Hide() {
		m_instance.InstanceHide( );
	}
	
	public static bool IsHovered() {
		return HybridInput.LastHovered == m_instance.gameObject;
	}
	
	public void OnInputUp() {
		SkipManager.TriggerSkip();
	}
	
	protected void InstanceShow() {
		Layer.SetLayerRecursive (gameObject, 0); // Default layer.
		m_enabled = true;
		
		Sprite sprite = GetComponent<Sprite>();
		if( gameObject.active && sprite != null ) {
			//fades to pretty
			sprite.FadeToSpriteUV( m_spriteUV, m_fadeTime );
		} else if( sprite != null ) { //just assign
			sprite.SetSpriteUV( m_spriteUV );
		}

		if( GetComponent<TextMesh>() != null )
		{
			renderer.enabled = true;
		}
	}
	
	protected void InstanceHide() {
		Layer.SetLayerRecursive (gameObject, 2); // Ignore Raycast layer.
		m_enabled = false;		
		
		Sprite sprite = GetComponent<Sprite>();
		if( gameObject.active && sprite != null ) {
			//fades to nothing
			sprite.FadeToSpriteUV( null, m_fadeTime );
		} else if( sprite != null ) { //just turn off
			Sprite spriteEditible = GetComponent<Sprite>();
			spriteEditible.SetSpriteUV( null );
		}
		
		if( GetComponent<TextMesh>() != null )
		{
			renderer.enabled = false;
		}
	}
}
