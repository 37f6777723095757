/*
 * A singleton panel of instruction text and title sprites that HintButton shows in the skip modes.
 * ShowText sets the text and marks it as updated. SetActive(true) reveals the panel only if text
 * was set since the last hide, and SetActive(false) hides it and clears that mark. While hidden it
 * sits on the Ignore Raycast layer.
 */
using UnityEngine;

public class HintInstruction : MonoBehaviour
{
	public PixelCorrectSpriteText TextSprite;
	public GameObject[] TitleSprites;
	
	/// <summary>
	/// Records the last SetActive value even when nothing was revealed; GetActive returns it.
	/// </summary>
	static private bool ShowActive = false;
    static private bool TextUpdated = false;

    public StateBool SEComplete;

	static private HintInstruction s_instance = null;
	void Awake()
	{
		gameObject.layer = 2;
		renderer.enabled = false;
		TextSprite.renderer.enabled = false;
		for(int i=0 ; i<TitleSprites.Length ; ++i)
		{
			TitleSprites[i].renderer.enabled = false;
		}
		
		if ( s_instance != null )
		{
			Debug.LogWarning("Multiple instances of Subtitles singleton.");
		}
		else
		{
			s_instance = this;
		}
	}

	static public bool GetActive()
	{
		return ShowActive;
	}

	static public void ShowText(TaggedText MGTaggedText)
	{
        TextUpdated = true;

		// Alpha follows the active flag, so text set while the panel is hidden stays invisible.
		if(ShowActive)
			s_instance.TextSprite.renderer.material.color = new Color(s_instance.TextSprite.renderer.material.color.r, s_instance.TextSprite.renderer.material.color.g, s_instance.TextSprite.renderer.material.color.b, 1.0f);
		else
			s_instance.TextSprite.renderer.material.color = new Color(s_instance.TextSprite.renderer.material.color.r, s_instance.TextSprite.renderer.material.color.g, s_instance.TextSprite.renderer.material.color.b, 0.0f);

		s_instance.TextSprite.Text = LocalText.Get(Stringx.InterpretEscapeStrings(MGTaggedText.text));
	}
	
	static public void SetActive(bool isActive)
	{
		ShowActive = isActive;

		// FUNCTION UNIQUE TO MG
		{
			Vector3 vec = s_instance.transform.localPosition;
            // The panel's height is set again on every call, whether showing or hiding: 80 when
            // SEComplete is set, 42 otherwise.
            if (s_instance.SEComplete.Value)
            {
                vec.y = 80.0f;
            }
            else
            {
                vec.y = 42.0f;
            }
			s_instance.transform.localPosition = vec;
		}
		
		if (ShowActive)
		{
            if (TextUpdated)
            {
                s_instance.TextSprite.renderer.material.color = new Color(s_instance.TextSprite.renderer.material.color.r, s_instance.TextSprite.renderer.material.color.g, s_instance.TextSprite.renderer.material.color.b, 1.0f);
                s_instance.gameObject.layer = 0;
                s_instance.renderer.enabled = true;
                s_instance.TextSprite.renderer.enabled = true;
                for (int i = 0; i < s_instance.TitleSprites.Length; i++)
                {
                    s_instance.TitleSprites[i].renderer.enabled = true;
                }
            }
		}
		else
		{
			s_instance.TextSprite.renderer.material.color = new Color(s_instance.TextSprite.renderer.material.color.r, s_instance.TextSprite.renderer.material.color.g, s_instance.TextSprite.renderer.material.color.b, 0.0f);
            // Cleared so that the next reveal needs a fresh ShowText.
            TextUpdated = false;
			s_instance.gameObject.layer = 2;
			s_instance.renderer.enabled = false;
			s_instance.TextSprite.renderer.enabled = false;
			for (int i = 0; i < s_instance.TitleSprites.Length; i++)
			{
				s_instance.TitleSprites[i].renderer.enabled = false;
			}
		}
	}
}
