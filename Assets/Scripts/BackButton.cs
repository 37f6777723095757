/*
 * Shows one on-screen button that fades in while an open zoomup can be closed or the current node
 * has a usable back hotspot, and fades out otherwise. A press closes the zoomup when one is open,
 * and only otherwise forwards the input to the node's back hotspot. Each frame Update uses the
 * same availability properties to set the fade, the click layer, the label text and whether the
 * hover glow may show.
 */
using UnityEngine;

[AddComponentMenu("GUI/Back Button")]
public class BackButton : GameGUIItem
{
	public Local3dText m_label;
	public TaggedText m_backText;
	public TaggedText m_closeZoomupText;
	
	[SerializeField] protected HoverGlow m_hoverGlow;
	
	protected Color m_startColor;
	protected Color m_labelStartColor;
	
	[SerializeField] protected float m_fadeTime = 0.35f;
	protected float m_fadeParam = 1;

	private void OnInputUp()
	{
		// Zoomup is tested before back here and in Update, so the label names the action a press
		// will take.
		if (CloseZoomupAvailable)
		{
			Zoomup.Current.Close();
		}
		else if (BackAvailable)
		{
			Node.CurrentNode.BackHotspot.SendMessage("OnInputUp", HybridInput.LastInputPosition, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		m_startColor = renderer.material.color;
		if (m_label)
		{
			m_labelStartColor = m_label.renderer.material.color;
		}
	}
	
	protected override void Update()
	{
		if (GameGUIManager.Visible && Available)
		{
			// The fade covers 0 to 1 in m_fadeTime seconds; e.g. with 0.35 and a 0.035 s frame it
			// moves by 0.1 per frame.
			m_fadeParam = Mathf.Min(1f, m_fadeParam + Time.deltaTime / m_fadeTime);
		}
		else
		{
			m_fadeParam = Mathf.Max(0f, m_fadeParam - Time.deltaTime / m_fadeTime);
		}
		
		// Layer 2 is Unity's Ignore Raycast layer, so the button can't be clicked while the GUI
		// isn't interactive.
		gameObject.layer = GameGUIManager.Interactive ? 0 : 2;
		
		renderer.material.color = Color.Lerp(Color.clear, m_startColor, m_fadeParam);

		if (m_label)
		{
			// When neither action is available the label keeps its last text while the button
			// fades out.
			if (CloseZoomupAvailable)
			{
				if (m_label.m_text != m_closeZoomupText) m_label.m_text = m_closeZoomupText;
			}
			else if (BackAvailable)
			{
				if (m_label.m_text != m_backText) m_label.m_text = m_backText;
			}
		}
		if (m_hoverGlow)
		{
			m_hoverGlow.CanGlow = BackAvailable;
		}
	}
	
	protected bool Available
	{
		get { return BackAvailable || CloseZoomupAvailable; }
	}
	
	protected bool BackAvailable
	{
		// A back hotspot on layer 2 counts as unavailable, which is the same convention this class
		// uses for its own layer.
		get { return Node.CurrentNode.BackHotspot != null && Node.CurrentNode.BackHotspot.gameObject.layer != 2; }
	}
	
	protected bool CloseZoomupAvailable
	{
		get { return Zoomup.Current != null; }
	}
}
