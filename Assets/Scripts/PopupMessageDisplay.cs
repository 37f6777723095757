/*
 * Singleton popup that shows one localized message with an image, a backdrop fade and particle
 * emitters. It waits for a tap to dismiss, then hides itself and calls an optional callback.
 * Static ShowMessage applies a style and starts a coroutine; Clear or OnInputUp ends that
 * coroutine through the shared m_dismissed flag. Visibility is tracked by moving the object
 * between layer 0 (shown) and layer 2 (hidden), which IsOpen reads back.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("")]
public class PopupMessageDisplay : MonoBehaviour
{
	public delegate void OnMessageCleared();
	
	public OnGUITextImage text;
	
	public Sprite m_backdropSprite;
	public SpriteUV m_backdropSpriteUV;
	
	public TextMesh m_continueText;
	
	public ParticleEmitter[] m_emitters;
	
	public PopupMessageStyle m_defaultStyle;
	
	/// <summary>
	/// Set by the first Awake; the static methods use it without a null check.
	/// </summary>
	protected static PopupMessageDisplay s_instance;
	
	/// <summary>
	/// Incremented for every message shown, so a coroutine can tell whether a newer message has
	/// started since it began.
	/// </summary>
	protected int m_currentCoroutineId;
	
	protected bool m_showing = false;
	
	protected bool m_dismissable;
	protected bool m_dismissed;
	
	public static void ShowMessage(PopupMessage pm, PopupMessageStyle style)
	{
		ShowMessage (pm, style, null);
	}
	
	public static void ShowMessage(PopupMessage pm, PopupMessageStyle style, OnMessageCleared callback)
	{
		s_instance.SetStyle(style);
		
		s_instance._ShowMessage (pm, callback);
	}
	
	public static void Clear()
	{
		s_instance._Clear ();
	}
	
	public static bool IsOpen
	{
		get {
			// Layer 0 is set when a message coroutine starts, and layer 2 in Awake and when a
			// message is torn down.
			return s_instance.gameObject.layer == 0;
		}
	}
	
	protected int GetNewCoroutineID()
	{
		return ++m_currentCoroutineId;
	}
	
	protected int CurrentCoroutineID
	{
		get {
			return m_currentCoroutineId;
		}
	}
	
	protected virtual void SetStyle(PopupMessageStyle style)
	{
		// A null style falls back to m_defaultStyle. With neither, the previous style settings
		// stay in place.
		if (style == null)
		{
			if (m_defaultStyle != null)
			{
				style = m_defaultStyle;
			}
			else
			{
				return;
			}
		}
		
		if (style != null)
		{
			m_backdropSpriteUV = style.m_backdropSpriteUV;
		}
		
		text.m_rect = style.m_textImageRect;
		
		m_continueText.transform.localPosition = style.m_continueSpriteOffset;
	}

	protected virtual void _ShowMessage(PopupMessage pm, OnMessageCleared callbackFunc)
	{
		// A second message while one is showing is dropped, but its callback still runs at once so
		// the caller is not left waiting.
		if (m_showing)
		{
			Debug.LogWarning ("Was already showing a popup message.");
			
			if (callbackFunc != null)
			{
				callbackFunc.Invoke ();
			}
			return;
		}
		
		StartCoroutine (MessageCoroutine (pm, callbackFunc));
	}
	
	protected virtual IEnumerator MessageCoroutine(PopupMessage pm, OnMessageCleared callbackFunc)
	{
		int coroutineID = GetNewCoroutineID();
		m_showing = true;
		
		Layer.SetLayerRecursive(this.gameObject, 0);
		
		m_backdropSprite.FadeToSpriteUV(m_backdropSpriteUV, 0.25f);
		
		text.Visible = true;
		
		text.Text = LocalText.Get(pm.key);
		text.Image = pm.image;
		
		for (int i = 0; i < m_emitters.Length; ++i)
		{
			m_emitters[i].emit = true;
		}
		
		// Taps are ignored for the first 0.33 seconds, until m_dismissable is set below.
		yield return new WaitForSeconds(0.33f);
		
		m_continueText.renderer.enabled = true;
		
		m_dismissable = true;
		m_dismissed = false;
		
		// Polls once per frame until OnInputUp or Clear sets m_dismissed.
		while (!m_dismissed)
		{
			yield return 1;
		}
		
		// Only the coroutine for the newest message hides the display and invokes its callback. An
		// older coroutine that ends after a newer show began exits without doing either.
		if (coroutineID == CurrentCoroutineID)
		{
			text.Visible = false;
			
			m_backdropSprite.FadeToSpriteUV(null, 0.25f);
			
			m_continueText.renderer.enabled = false;
			
			for (int i = 0; i < m_emitters.Length; ++i)
			{
				m_emitters[i].emit = false;
			}
			
			Layer.SetLayerRecursive(this.gameObject, 2);
			
			m_showing = false;
			
			if (callbackFunc != null)
			{
				callbackFunc.Invoke ();
			}
		}
	}
	
	protected void _Clear ()
	{
		if (m_showing)
		{
			// m_showing is cleared here, so a new ShowMessage is accepted before the coroutine has
			// torn the display down.
			m_dismissed = true;
			m_showing = false;
		}
	}
	
	protected virtual void Awake()
	{
		if (s_instance == null)
		{
			s_instance = this;
		}
		else
		{
			Debug.Log ("Multiple instances of PopupMessageDisplay.");
		}

		// Every instance, including extra ones that were not registered, starts hidden on layer 2
		// with emitters, text and continue prompt off.
		Layer.SetLayerRecursive(this.gameObject, 2);
		
		for (int i = 0; i < m_emitters.Length; ++i)
		{
			m_emitters[i].emit = false;
		}
		
		text.Visible = false;
		
		m_backdropSprite.SetSpriteUV(null);
		
		m_continueText.renderer.enabled = false;
	}
	
	protected virtual void OnInputUp(Vector2 position)
	{
		if (m_dismissable)
		{
			m_dismissed = true;
		}
	}
}
