/*
 * Each frame, shows this object's tagged text in the shared hover label while it is the last
 * hovered object, and hides the label once hover moves away.
 */
using UnityEngine;
using GALBENO;

public class HoverName : MonoBehaviour
{
    public TaggedText m_nodeNameText;

	public void Update()
	{
		if (gameObject.layer != 0 || m_nodeNameText == null)
			return;
	
		if (HybridInput.LastHovered != gameObject)
		{
			// Hides only when this object owns the label, so another object's label survives.
			if (HoverSceneName.HoveredObject == gameObject)
				HoverSceneName.Hide();
		}
		else if (HoverSceneName.HoveredObject != gameObject)
			HoverSceneName.Show(m_nodeNameText.text, gameObject);
	}
}
