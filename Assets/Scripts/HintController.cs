using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// ::::: Hint Controller :::::
/// 
/// Controls the flow of Hints throughout the game.  Follows the design specifications
/// written in the "Hint System Design - v2" document.
/// </summary>
public class HintController : MonoBehaviour, IProfileDependent {
	
	private static HintController s_instance;
	
	private Dictionary<string, Hintable> m_hintables;
	
	private float m_hintTimer = 0.0f;
	private float m_skipTimer = 0.0f;
	private HintMode m_prevHintMode = HintMode.CANTSKIP;
	private bool m_transitioning = false;
	
	public AudioClip[] m_hintSounds;
	public AudioClip[] m_failedHintSounds;
	
	public float m_transitionTime = 1.0f;
	
	public static IHintUser RegisteredHintUser
	{
		get; set;
	}
	
	public static HintMode DetectCurrentHintMode()
	{
		// The cast goes through Unity's overloaded bool conversion, so a destroyed hint user
		// counts as absent even though the static reference is still set.
		if((MonoBehaviour)RegisteredHintUser)
		{
			return RegisteredHintUser.GetHintMode();
		}
		// With no registered user the meter always behaves as a hint meter, so ChargeProgress
		// reads and writes m_hintTimer.
		return HintMode.HINT;	// Making this the default for general use, since it's mostly used outside of a Scene.
	}
		
	public static bool PressedHintButton()
	{
		if((MonoBehaviour)RegisteredHintUser)
		{
			// Exact comparison works because the charge is clamped with Clamp01, and the
			// transition coroutine assigns its target exactly at the end.
			if(ChargeProgress == 1.0f)		// Controller fully charged: this check is Safe Keeping
			{
				HintUsageMode result = RegisteredHintUser.OnHintRequest();
				// Only FALLTHROUGH falls back to the challenge map; any other answer means the
				// hint user handled the request itself.
				if(result == HintUsageMode.FALLTHROUGH)
				{
					GiveChallengeMapHint();
				}
				if(s_instance.m_hintSounds != null && s_instance.m_hintSounds.Length > 0) AudioManager.PlaySFX(s_instance.m_hintSounds);
				return true;
			}
		}
		else if(ChargeProgress == 1.0f)		// Controller fully charged: this check is Safe Keeping
		{
			GiveChallengeMapHint();
			if(s_instance.m_hintSounds != null && s_instance.m_hintSounds.Length > 0) AudioManager.PlaySFX(s_instance.m_hintSounds);
			return true;
		}
		
		// Also reached when the meter is not full, or in CANTSKIP mode, where ChargeProgress is
		// always 0.
		if(s_instance.m_failedHintSounds != null && s_instance.m_failedHintSounds.Length > 0) AudioManager.PlaySFX(s_instance.m_failedHintSounds);
		return false;
	}
	
	/// <summary>
	/// Used when it's preferred to only play the sound effect and not use hint
	/// </summary>
	public static bool PlayHintSound()
	{
		if(s_instance && s_instance.m_hintSounds != null && s_instance.m_hintSounds.Length > 0)
		{
			AudioManager.PlaySFX(s_instance.m_hintSounds);
			return true;
		}
		else
		{
			return false;
		}
	}
	
	/// <summary>
	/// Gives the challenge map hint.  Used as fallthrough when no current IHintUser exists
	/// </summary>
	public static void GiveChallengeMapHint()
	{
		s_instance.StartChallengeMapHints();
	}
	
	
	
	/// <summary>
	/// Reads and writes whichever timer the current mode uses. In CANTSKIP the getter returns 0 and
	/// the setter ignores the value, so a transition running then has no effect.
	/// </summary>
	public static float ChargeProgress
	{
		get
		{
			switch(DetectCurrentHintMode()) 
			{
				case HintMode.HINT:
					return s_instance.m_hintTimer;
				case HintMode.SKIP:
					return s_instance.m_skipTimer;
				default:
					return 0.0f;
			}
		}
		
		set
		{
			switch(DetectCurrentHintMode()) 
			{
				case HintMode.HINT:
					s_instance.m_hintTimer = Mathf.Clamp01(value);
					break;
				case HintMode.SKIP:
					s_instance.m_skipTimer = Mathf.Clamp01(value);
					break;
			}
		}
	}
	
	/// <summary>
	/// IDs are scene name plus object name, so two same-named Hintables in one scene collide; the
	/// second is logged and never registered.
	/// </summary>
	public static void AddHintable(Hintable hintable) // called from Hintable's Start()
	{
		if(s_instance.m_hintables.ContainsKey(hintable.ID))
		{
			Debug.LogError("Hintable Key already in use: " + hintable.ID);
			return;
		}
		s_instance.m_hintables.Add(hintable.ID, hintable);
	}
	
	/// <summary>
	/// Removing a missing key does nothing, so a Hintable rejected as a duplicate can still call
	/// this safely, but it removes the first one's entry, since they share the ID.
	/// </summary>
	public static void RemoveHintable(string hintableID) // called from Hintable's OnDestroy()
	{
		s_instance.m_hintables.Remove(hintableID);
	}

	
	
	/// <summary>
	/// FREE drains the meter and then refills it to full, so the player sees the hint used without
	/// losing the charge.
	/// </summary>
	public static void UseChargedHint(HintUsageMode mode = HintUsageMode.CONSUME)
	{
		switch(mode)
		{
			case HintUsageMode.CONSUME:
				s_instance.EmptyProgress();
				break;
			case HintUsageMode.FREE:
				s_instance.RefillProgress(1.0f);
				break;
		}
	}
	
	
	public static void Refill(float target = 1.0f)
	{
		s_instance.RefillProgress(target);
	}
	#region Instance
	void Awake()
	{
		// A second instance keeps running and still subscribes below, but the static calls only
		// ever reach the first.
		if(s_instance != null)
		{
			Debug.LogWarning("Multiple Instances of HintController");
		}
		else
		{
			s_instance = this;
		}
		
		SystemGUI.OnExitToTitleCleanup += ResetHintController;
		ProfileManager.RegisterDependent(this);
		
		// Init Dictionary, nothing else
		m_hintables = new Dictionary<string, Hintable>();
	}
	
	public void ProfileReset()
	{
		ResetHintController();
	}
	
	public void ResetHintController()
	{
		// Does nothing for now
		Debug.Log(":::::::::: HintController Reset!");
	}
	
	void StartChallengeMapHints()
	{
		StartCoroutine(_RunChallengeMapHints());
	}
	
	/// <summary>
	/// Since ChallengeMap.GetActiveHint() returns a List of strings, this function handles cases where you have more than one hint
	/// </summary>
	IEnumerator _RunChallengeMapHints()
	{
		// Determine the Name of the Hintable based on the current Scene + the Zoomup the user is currently looking at (if one exists)
		string sceneName = Application.loadedLevelName;
		// Hintable IDs are scene name plus object name, so the same prefix is used to look them
		// up.
		string zoomupName = string.Empty;
		if(Zoomup.Current != null)
		{
			zoomupName = Zoomup.Current.name;
		}
			
		List<string> hints = 
			
			// Return the top Hintable in the List
			ChallengeMap.GetActiveHint(sceneName + zoomupName);
		
		// An empty list falls through to the final yield and nothing is shown, even though the
		// hint has already been charged for.
		if(hints.Count == 1)	// Only one hint in the list, so we just play it (this sin't done in the GetActiveHint% function so we can return null here)
		{
			if(m_hintables.ContainsKey(sceneName + hints[0]))
			{
				HintDisplay.PlayHintable(m_hintables[sceneName + hints[0]]);
				yield break;
			}
			else							// No hintable: check to see if we're currently in a Zoomup.
			{
				// The hint target lies outside the open zoomup. Closing it and retrying looks the
				// hint up again with no zoomup name; this repeats only while a zoomup stays open.
				if(Zoomup.Current != null)
				{
					Zoomup.Current.Close();
					StartChallengeMapHints();
					yield break;
				}
				else
				{
					Debug.LogWarning(":::::::::: " + sceneName + hints[0] + " was not in the hintables");
				}
			}
		}
		else if(hints.Count > 1) // Multiple hints: User has two or more non-complete hintables in their Challenge Map for whatever reason.
		{
			if(Zoomup.Current != null)						// A Zoomup is active, meaning the user has not cancelled it yet.
			{
				Zoomup.Current.Close();
				
				// pop the first entry on the stack to avoid an infinite loop
				if(hints.Count > 1)
				{
					// With at least two entries left here, dropping the first entry always leaves
					// one to play.
					hints.RemoveAt(0);
				}
				else
				{
					StartChallengeMapHints();
					yield break;
				}
			}
			
			// Play that hintable, no questions.  This blocks auto-defunct scene checks
			if(m_hintables.ContainsKey(sceneName + hints[0]))
			{
				HintDisplay.PlayHintable(m_hintables[sceneName + hints[0]]);
			}
			else
			{
				Debug.LogWarning(":::::::::: " + sceneName + hints[0] + " was not in the hintables");
			}
		}
		yield return null;
	}
	
	void Update()
	{
		if(!m_transitioning)
		{
			switch(DetectCurrentHintMode())
			{
			case HintMode.HINT:
				// On a mode switch the new timer starts from the other mode's value and then
				// animates toward its own saved value. For example, going from SKIP 0.3 back to
				// HINT 0.8 shows 0.3, drains to 0, then refills to 0.8.
				if(m_prevHintMode != HintMode.HINT)		// User just switched from another controller, so we set the time depending on its instance
				{
					float target = m_hintTimer;
					if(m_prevHintMode == HintMode.SKIP)
					{
						m_hintTimer = m_skipTimer;
					}
					else
					{
						m_hintTimer = 0.0f;
					}
					m_prevHintMode = HintMode.HINT;
					RefillProgress(target);
					// Recharging is paused until the transition finishes, because the
					// m_transitioning check above skips this whole block.
					return;
				}
				
				// s_hintRecharge is the number of seconds from empty to full; a value of 60 adds
				// about 0.0167 per second.
				m_hintTimer += Time.deltaTime / DifficultyManager.s_hintRecharge;
				m_hintTimer = Mathf.Clamp01(m_hintTimer);
				break;
						
			case HintMode.SKIP:
				if(m_prevHintMode != HintMode.SKIP)		// User just switched from another controller, so we set the time depending on its instance
				{
					if(m_prevHintMode == HintMode.HINT)
					{
						m_skipTimer = m_hintTimer;
					}
					else
					{
						m_skipTimer = 0.0f;
					}
					m_prevHintMode = HintMode.SKIP;
					// Entering skip mode always drains the meter to 0, so the skip meter must
					// charge again from empty.
					EmptyProgress();
					return;
				}
				
				m_skipTimer += Time.deltaTime / (DifficultyManager.s_minigameTime);
				m_skipTimer = Mathf.Clamp01(m_skipTimer);
				break;
					
			case HintMode.CANTSKIP:
				m_prevHintMode = HintMode.CANTSKIP;
				break;
			}
		}
	}
	
	private void EmptyProgress()
	{
		StartCoroutine(_TransitionChargeTo(0.0f));
	}
	
	private void RefillProgress(float target)
	{
		StartCoroutine(_RefillProgress(target));
	}
	
	private IEnumerator _RefillProgress(float target)
	{
		// Empty, then fill back up.  We don't transition using one function in the case that we might
		// want to wait for the charge to pop up.
		yield return StartCoroutine(_TransitionChargeTo(0.0f));
		StartCoroutine(_TransitionChargeTo(target));
	}
	
	private IEnumerator _TransitionChargeTo(float target)
	{
		m_transitioning = true;
		// The starting point is captured once, so a mode change during the transition causes
		// ChargeProgress to write into the other timer.
		float initialChargeProgress = ChargeProgress;
		float runningTime = 0.0f;
		// Using <= gives at least one extra frame, and the exact assignment after the loop
		// guarantees the end value is reached.
		while(runningTime <= m_transitionTime)
		{
			runningTime += Time.deltaTime;
			ChargeProgress = Mathf.Lerp(initialChargeProgress, target, Mathf.Clamp01(runningTime / m_transitionTime));
			yield return null;
		}
		ChargeProgress = target;
		m_transitioning = false;
		yield return null;
	}
	#endregion Instance
}
