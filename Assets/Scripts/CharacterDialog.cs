/*
 * Drives a fullscreen dialog overlay through static calls that all go through the one scene
 * instance stored in s_instance, so Awake must run before any of them. Show brings in a blur
 * camera and either the upper and lower bars or a single movie bar, and Hide plays them out, with
 * _HideEnd deactivating the blur once its fade finishes. AddCharacters spawns the speaker's
 * prefab. DisplayLine sets the text and broadcasts StartLine, and Speak later sends EndLine to the
 * speaker. Speaking stays true until input released on this object clears the line, and after that
 * it defers to Subtitles.
 */
using UnityEngine;
using System.Collections;

//Fullscreen character dialog controller
//Functions: Show(), Hide(), Speaking(), DisplayLine( string, Color, float )

public class CharacterDialog : MonoBehaviour
{
	public GameObject UpperBar;
	public GameObject LowerBar;
	public GameObject MovieBar;
	public GameObject Blur;
	public Camera BlurCam;
	public GameObject CharacterOne;
	public GameObject CharacterTwo;
	public System.Collections.Generic.List<GameObject> CharacterList;
	public SpriteText TextSprite;
	public Material TextColour;
	public GameObject ClickText;
	/// <summary>
	/// Set by the first Awake; the static methods ignore any later instance, which only logs a
	/// warning.
	/// </summary>
	static private CharacterDialog			s_instance;
	private string Character1Name = string.Empty;
	private string Character2Name = string.Empty;
	/// <summary>
	/// Set by both DisplayLine overloads and cleared only by OnInputUp; Speaking reports it.
	/// </summary>
	private bool Displaying;
	private bool EndCoroutine;
	
	
	
	/// <summary>
	/// Releasing input over this object ends the displayed line and calls Subtitles.UnlockClick.
	/// </summary>
	void OnInputUp()
	{
		Displaying = false;
		Subtitles.UnlockClick();
	}
	
	/// <summary>
	/// Index 1 or 2 picks the slot, and any other value does nothing. Prefabs are matched by exact
	/// name, and every match is instantiated under the slot, so a name with no match spawns
	/// nothing.
	/// </summary>
	public void UpdateSprites(int Index)
	{
		GameObject tempObject;
		if (Index == 1)
		{
			for (int i = 0; i < CharacterList.Count; i++)
			{
				if (CharacterList[i].name == Character1Name)
				{
					tempObject = Instantiate(CharacterList[i], CharacterOne.transform.position, CharacterOne.transform.rotation) as GameObject;
					tempObject.transform.parent = CharacterOne.transform;
				}
			}
		}
		// Only slot 2 removes its first existing child before spawning; slot 1 keeps earlier
		// instances. Destroy takes effect at the end of the frame.
		if (Index == 2)
		{
			if (CharacterTwo.transform.childCount > 0)
			{
				Destroy(CharacterTwo.transform.GetChild(0).gameObject);
			}
			for (int i = 0; i < CharacterList.Count; i++)
			{
				if (CharacterList[i].name == Character2Name)
				{
					tempObject = Instantiate(CharacterList[i], CharacterTwo.transform.position, CharacterTwo.transform.rotation) as GameObject;
					tempObject.transform.position = CharacterTwo.transform.position;
					tempObject.transform.parent = CharacterTwo.transform;
				}
			}
		}
	}
	
	/// <summary>
	/// A line set by DisplayLine counts first; otherwise the subtitle system decides.
	/// </summary>
	static public bool Speaking()
	{
		if(s_instance.Displaying)
		{
			return true;
		}
		return Subtitles.isDisplaying();
	}
	
	static public void FadeInText()
	{
		s_instance.StartCoroutine(FadeIn());
	}
	
	/// <summary>
	/// Waits 0.05 s, then over 0.2 s raises text alpha from 0 to 1 and movie bar alpha from 0 to
	/// 0.45. At time 0.1 the text is at 0.5 and the bar at 0.225. The assignments after the loop
	/// pin the exact end values, because the last frame can overshoot.
	/// </summary>
	static private IEnumerator FadeIn()
	{
		yield return new WaitForSeconds(0.05f);
		Debug.Log("################ FADE IN!!!!!");
		float time = 0;
		while(time < 0.2f)
		{
			time += Time.deltaTime;
			s_instance.TextSprite.renderer.material.color = new Color(1,1,1,time/0.2f);
			s_instance.MovieBar.renderer.material.color = new Color(0,0,0,time/0.2f * 0.45f);
			yield return 1;
		}
		s_instance.TextSprite.renderer.material.color = new Color(1,1,1,1);
		s_instance.MovieBar.renderer.material.color = new Color(0,0,0,0.45f);
	}
	
	static public void FadeOutText()
	{
		s_instance.StartCoroutine(FadeOut());
	}
	
	/// <summary>
	/// Runs for 0.2 s and always ends with both the text and the movie bar fully transparent.
	/// </summary>
	static private IEnumerator FadeOut()
	{
		float time = 0;
		while(time < 0.2f)
		{
			time += Time.deltaTime;
			s_instance.TextSprite.renderer.material.color = new Color(1,1,1,1 - time/0.2f);
			s_instance.MovieBar.renderer.material.color = new Color(0,0,0,0.6f * (0.6f - time/0.2f / 2));
			yield return 1;
		}
		s_instance.TextSprite.renderer.material.color = new Color(1,1,1,0);
		s_instance.MovieBar.renderer.material.color = new Color(0,0,0,0);
		
		yield return new WaitForSeconds(0.25f-time);
	}
	
	/// <summary>
	/// Stopping _HideEnd first keeps a pending hide from deactivating a blur that has just been
	/// shown again. The blur camera copies the main camera's culling mask so it renders the same
	/// layers.
	/// </summary>
	static public void Show (bool ShowBars = true, bool ShowBlur = true, bool isMovie = false)
	{
		s_instance.collider.enabled = true;
		if (ShowBlur)
		{
			s_instance.StopCoroutine("_HideEnd");
			s_instance.Blur.active = true;
			s_instance.BlurCam.gameObject.active = true;
			s_instance.BlurCam.cullingMask = Camera.main.cullingMask;
			s_instance.Blur.animation.Play("FadeIn");
		}
		
		if (ShowBars)
		{
			// Movie mode shows only the single movie bar, and other modes show the upper and lower
			// bars. Both bar animations play in either case.
			if (isMovie)
			{
				s_instance.UpperBar.renderer.enabled = false;
				s_instance.LowerBar.renderer.enabled = false;
				s_instance.MovieBar.renderer.enabled = true;
			}
			else 
			{
				s_instance.UpperBar.renderer.enabled = true;
				s_instance.LowerBar.renderer.enabled = true;
				s_instance.MovieBar.renderer.enabled = false;
			}
			s_instance.UpperBar.animation.Play("TopBarIn");
			s_instance.LowerBar.animation.Play("BottomBarIn");
		}
	}

	/// <summary>
	/// The collider is turned off only together with the bars, so hiding just the blur keeps input
	/// active. The movie bar and the spawned second character are removed on every call.
	/// </summary>
	static public void Hide (bool HideBars = true, bool HideBlur = true)
	{
		s_instance.ClickText.renderer.enabled = false;
		
		if (HideBlur)
		{
			s_instance.Blur.animation.Play("FadeOut");
			s_instance.StartCoroutine("_HideEnd");
		}
		
		if (HideBars)
		{
			s_instance.UpperBar.animation.Play("TopBarOut");
			s_instance.LowerBar.animation.Play("BottomBarOut");
			s_instance.collider.enabled = false;
		}
		s_instance.MovieBar.renderer.enabled = false;
		if (s_instance.CharacterTwo.transform.childCount > 0)
		{
			Destroy(s_instance.CharacterTwo.transform.GetChild(0).gameObject);
		}	
	}
	
	/// <summary>
	/// Polls each frame until the blur's FadeOut clip stops, then deactivates the blur object and
	/// its camera. Hide starts it by name, which lets Show stop it by name.
	/// </summary>
	public IEnumerator _HideEnd()
	{
		while(Blur.animation.IsPlaying("FadeOut"))
		{
			yield return null;
		}
		Blur.active = false;
		BlurCam.gameObject.active = false;
		yield return null;
	}
	
	/// <summary>
	/// Enables the click prompt and replaces the slot-2 character with the prefab named by the
	/// argument.
	/// </summary>
	static public void AddCharacters (string Chara1)
	{
		s_instance.ClickText.renderer.enabled = true;
		s_instance.Character2Name = Chara1;
		s_instance.UpdateSprites(2);
	}
	
	/// <summary>
	/// StartLine goes to this object and all its children and needs no receiver. Speak later sends
	/// EndLine only to CharacterTwo's hierarchy.
	/// </summary>
	static public void DisplayLine(string Text, Color Colour, float ClipTime)
	{		
		s_instance.EndCoroutine = false;
		s_instance.TextSprite.Text = Text;
		s_instance.Displaying = true;
		s_instance.BroadcastMessage ("StartLine", SendMessageOptions.DontRequireReceiver);
		
		s_instance.StartCoroutine(s_instance.Speak(ClipTime));
	}
	
	/// <summary>
	/// Sets the text and the displaying flag only; there is no StartLine broadcast and no timed
	/// EndLine.
	/// </summary>
	static public void DisplayLine(string Text, Color Colour)
	{
		s_instance.TextSprite.Text = Text;
		s_instance.Displaying = true;
	}
	
	/// <summary>
	/// EndLine is sent half a second before the clip ends, so a ClipTime of 3 sends it after about
	/// 2.5 s. At 0.5 or less the loop is skipped and EndLine is sent at once.
	/// </summary>
	IEnumerator Speak(float ClipTime)
	{
		ClipTime -= 0.5f;
		float Starttime = 0;
		EndCoroutine = false;
		while (ClipTime > Starttime)
		{
			if (EndCoroutine)
			{
				s_instance.CharacterTwo.BroadcastMessage ("EndLine", SendMessageOptions.DontRequireReceiver);
				yield break;
			}
			Starttime += Time.deltaTime;
			yield return 0;
		}
		s_instance.CharacterTwo.BroadcastMessage ("EndLine", SendMessageOptions.DontRequireReceiver);
	}
	
	void Awake()
	{
		if ( s_instance != null )
		{
			Debug.LogWarning("Multiple instances of Subtitles singleton.");
		}
		else
		{
			s_instance = this;
		}
		// The text starts transparent so FadeIn raises it from zero, and the blur objects stay
		// inactive until Show.
		TextSprite.renderer.material.color = new Color(1,1,1,0);
		s_instance.MovieBar.renderer.enabled = false;
		s_instance.Blur.active = false;
		s_instance.BlurCam.gameObject.active = false;
		
	}
}
