/*
 * FadingGUIItem fades its material between clear and its starting colour as GameGUIManager.Visible
 * changes. FadingButton3D adds a release handler that sends OnButtonPressed while the GUI is
 * interactive.
 */
using UnityEngine;

[AddComponentMenu("GUI/Fading Button 3D")]
public class FadingButton3D : FadingGUIItem
{
    void OnInputUp()
	{
		if (GameGUIManager.Interactive)
		{
			SendMessage("OnButtonPressed");
		}
	}    
}

[AddComponentMenu("GUI/Fading GUI Item")]
public class FadingGUIItem : GameGUIItem
{
    protected Color m_startColor;
    protected float m_fadeParam;
	
	[SerializeField]
	protected float m_fadeTime = 0.35f;
	
	// Use this for initialization
	protected virtual void Start()
	{
		m_startColor = renderer.material.color;
	}    

	protected override void Update()
	{		
		if( GameGUIManager.Visible )
		{
			// Steps by deltaTime over m_fadeTime and is clamped to 0..1. With 0.35 s and 35 ms
			// frames it moves 0.1 per frame.
			m_fadeParam = Mathf.Min(1.0f , m_fadeParam + Time.deltaTime/m_fadeTime);
		}
		else
		{
			m_fadeParam = Mathf.Max(0.0f , m_fadeParam - Time.deltaTime/m_fadeTime);
		}

	  	if(renderer) 
		{
			renderer.material.color = Color.Lerp(Color.clear, m_startColor, m_fadeParam);
		}

		OnGUIText t = GetComponent<OnGUIText>();

		if(t)
		{
			t.Visible = (GameGUIManager.Visible && !FullscreenFader.Visible);	
		}
		
		// Layer 2 is Unity's Ignore Raycast layer, so the item stops receiving pointer hits while
		// the GUI is not interactive.
		gameObject.layer = GameGUIManager.Interactive ? 0 : 2;
   	}
}
