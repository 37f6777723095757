using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#region Charge Status Interface
/**
 * @brief Provides a charging mechanism for the player's hint status.
 * 
 * When full, it is exhausted upon use.
 * */
[AddComponentMenu("")]
public class HintStatus : MonoBehaviour, IProfileDependent, IDifficultyListener
{
	#region Static stuff
	// Keep track of the current iteration.  Since new coroutines may spawn before
	// a current one finishes, a stale coroutine will break itself if it notices the global id
	// is greater than its own id.
	protected static int m_currentCoroutineID = 0;
	
	/// The handler for the HintStatus class. 
	public delegate void ChallengeGraphHintEventHandler(ChallengeNode hintNode);
	
	/// The handler for a player's hint request.
	public delegate void HintEventHandler();
	
	/// When the player gets a hint from the DAG, the handler for that event is declared here.  
	public static event ChallengeGraphHintEventHandler OnChallengeGraphHint; 
	
	/// When the player requests a hint, the handler for that event is declared here.  
	public static event HintEventHandler OnHint;
	
	/// <summary>
	/// Pre-increment, so the first coroutine gets id 1 and every later one gets a strictly greater
	/// id.
	/// </summary>
	static protected int GetNewCoroutineID()
	{
		return ++m_currentCoroutineID;
	}
	
	protected static int CurrentCoroutineID
	{
		get
		{
			return m_currentCoroutineID;
		}
	}
	#endregion
	
	/// The max value for the CurBarTime
	public float m_secondsToFill = 30f;
	
	/// The hint value stored while a skip is charging.
	private float HintFill;
	
	/// The number of seconds it takes to charge a free hint 
	public float m_freeSecondsToFill = 1f;
	
	private bool UseSkipValues;
	
	private bool Charging;
	
	private float m_defaultSecondsToFill;
	
	static private float CurBarTime = 0f;
	
	[SerializeField]
	protected AudioClip m_unreadySFX;
	
	[SerializeField]
	protected AudioClip m_readySFX;
	
	//the instance pointer.
	private static HintStatus s_instance = null;
	
	/**
	 * The fullness of the displayed hint.
	 * If there is a puzzle running, setting it sets the puzzle's hint fill instead.
	 **/
	public static float Fullness
	{
		get
		{
			return CurBarTime;
		}
		
		set
		{
			// While a puzzle is active the write goes to the puzzle and CurBarTime is left
			// untouched, so reading Fullness straight after setting it need not return the value
			// written.
			if (Puzzle.ActivePuzzle) {
				Puzzle.ActivePuzzle.HintFillFactor = value;
			} else {
				CurBarTime = Mathf.Clamp01(value);
			}
		}
	}
	
	/// If non-null, holds a reference to the currently registered hint user.
	static public IHintUser RegisteredHintUser { get; set; }
	
	/**
	 * The currently registered hint user defines what values the hint bar should hold;
	 * this function does the mapping and returns the correct value to use.
	 **/
	static public HintMode DetectCurrentMode()
	{
		// Casting to MonoBehaviour uses Unity's overloaded truth test, so a destroyed registered
		// user counts as absent, not just a null one.
		if(RegisteredHintUser as MonoBehaviour)
		{
			return RegisteredHintUser.GetHintMode();
		}
		else
		
		return HintMode.HINT;
	}
	
	/// Resets the hint status.
	static public void ResetStatus() 
	{
	}
	
	/// When the player has made a hint available that can be skipped, call this. 
	static public void Skipable() {
		// The charged hint value is parked in HintFill so Hintable can put it back once the skip
		// phase ends.
		s_instance.HintFill = CurBarTime; //store old hint value
		CurBarTime = 0f; //reset counter
		s_instance.UseSkipValues = true; //change to skip seconds per point
		s_instance.m_secondsToFill = DifficultyManager.s_minigameTime;
		s_instance.m_defaultSecondsToFill = DifficultyManager.s_minigameTime;
		s_instance.StartCoroutine( _StartSkipTimer() ); //tell status to start charging
	}
	
	/// When the player has made a hint available that can be earned, call this.
	static public void Hintable() {
		// Restores the value saved by Skipable; if Skipable never ran, HintFill is still 0 and the
		// bar starts empty.
		CurBarTime = s_instance.HintFill; //restore old current score
		s_instance.UseSkipValues = false; //change to hint seconds per point
		s_instance.m_secondsToFill = DifficultyManager.s_hintRecharge;
		s_instance.m_defaultSecondsToFill = DifficultyManager.s_hintRecharge;
		s_instance.StartCoroutine( _StartSkipTimer() ); //tell status to start charging
	}
	
	/// When the player presses the hint button.
	static public bool PressedHintButton() {
		if(RegisteredHintUser as MonoBehaviour) {
			// A hint is given only at exactly full charge, and never in CANTSKIP mode.
			if (Fullness == 1 && RegisteredHintUser.GetHintMode() != HintMode.CANTSKIP) {
				switch(RegisteredHintUser.OnHintRequest()) {
				case HintUsageMode.CONSUME:
					if (OnHint != null) {
						OnHint();
					}
					Empty();
					break;
					
				case HintUsageMode.FALLTHROUGH:
					GiveChallengeGraphHint();
					break;
				}
			} else {
				if(s_instance.m_unreadySFX != null) {
					AudioManager.PlaySFX(s_instance.m_unreadySFX);	
				}
				// This branch returns false; the branch without a registered user returns true
				// even when the bar was not full.
				return false;
			}
		} else {
			if (Fullness == 1) {
				GiveChallengeGraphHint();
			} else {
				if(s_instance.m_unreadySFX != null) {
					AudioManager.PlaySFX(s_instance.m_unreadySFX);	
				}
			}
		}
		return true;
	}
	
	/// When the HintStatus has decided it's time to give the player a hint. 
	static public void GiveChallengeGraphHint()
	{
		HintFinder.InitNextChallengeNode();
		GiveChallengeGraphHint( HintFinder.CurrentCost );
	}
	
	/// When the HintStatus has decided it's time to give the player a hint. 
	static public void GiveChallengeGraphHint(bool free)
	{
		Debug.Log("Issuing DAG hint");
		ChallengeNode r = HintFinder.CurrentChallenge;
		if( r == null ) {
			Debug.LogError("Asked for challenge node but got null.");
			return;
		} else if( free ) {
			// A free hint empties the bar and makes the next charge take m_freeSecondsToFill
			// seconds; Update restores the normal duration once the bar is full again.
			FreeEmpty( );
		} else {
			Empty( );
		} 
		
		if ( OnChallengeGraphHint != null ) {
			OnChallengeGraphHint( r );
		}
		if(s_instance.m_readySFX != null) {
			AudioManager.PlaySFX(s_instance.m_readySFX);	
		}
		HintHandler.ShowHint( );
	}
	
	static private void Empty() {
		CurBarTime = 0f;
	}
	
	/// returns the value of the hint bar
	static public float GetHintBarValue() {
		return CurBarTime;
	}
	
	static private void FreeEmpty( ) {
		CurBarTime = 0f;
		s_instance.m_secondsToFill = s_instance.m_freeSecondsToFill;
	}
	
	/// Overrides Awake in MonoBehaviour. 
	void Awake() {
		// Later duplicates keep running Update and their own timers, but the static methods act
		// only on the first instance.
		if ( s_instance != null ) {
			Debug.LogWarning("Multiple instances of HintStatus");
		} else {
			s_instance = this;
		}
		SystemGUI.OnExitToTitleCleanup += ResetStatus;
		
		m_secondsToFill = DifficultyManager.s_hintRecharge;
		DifficultyManager.RegisterListener( this );
		m_defaultSecondsToFill = m_secondsToFill;
		ProfileManager.RegisterDependent(this);
	}
	
	// Implements ProfileDependent.ProfileReset
	public void ProfileReset()
	{
		ResetStatus();
	}
	
	/// Start timing to the earning of the next hint. 
	static private IEnumerator _StartSkipTimer() {
		//Current accumulated progress
		CurBarTime = Mathf.Min( CurBarTime, 0.9f );

		//The ID of this routine.  If this gets out of sync with CurrentCoroutineID, then
		// there was a more recent instance of this coroutine, and this one will break.
		int id = GetNewCoroutineID();

		//Celendar time at which we should be finished.
		float endTime = Time.time + s_instance.m_secondsToFill
			- CurBarTime*s_instance.m_secondsToFill;
		
		// The fraction is rebuilt from the wall-clock end time each frame rather than accumulated,
		// so frame rate does not affect fill speed. With 30 seconds to fill and 0.5 already
		// charged, endTime is 15 seconds ahead and the first pass yields 0.5.
		while (CurBarTime < 1f) {
			CurBarTime = (s_instance.m_secondsToFill - (endTime - Time.time))/s_instance.m_secondsToFill;

			//If CurrentCoroutineID is no longer the number we were given when the coroutine was started,
			// a new one has been created and this one should self-terminate.
			if (id != CurrentCoroutineID) {
				yield break;
			}
				
			yield return 1;
		}
		 
		// The last frame can overshoot past 1, and callers compare Fullness against exactly 1, so
		// it is snapped.
		CurBarTime = 1f;
		
		s_instance.Charging = false;
	}
	
	static public bool CanHint() {
		return !s_instance.Charging;
	}
	
	/// Makes sure the HintStatus is charging at the appropriate times, and charging at the correct rate depending on the circumstances. 
	void Update() {
		// Starts one timer whenever the bar is below full; Charging stays true until that timer
		// finishes.
		if (!Charging && Fullness != 1) {
			s_instance.Charging = true;
			StartCoroutine( _StartSkipTimer() );
		}
		
		if (!UseSkipValues) {
			if(m_defaultSecondsToFill != DifficultyManager.s_hintRecharge) {
				m_defaultSecondsToFill = DifficultyManager.s_hintRecharge;
			}
			// The duration is switched back to the default only at full charge, so a charge
			// already in progress keeps its endTime.
			if (CurBarTime == 1 && m_secondsToFill != m_defaultSecondsToFill) {
				m_secondsToFill = m_defaultSecondsToFill;
			}
		} else {
			if(m_defaultSecondsToFill != DifficultyManager.s_minigameTime) {
				m_defaultSecondsToFill = DifficultyManager.s_minigameTime;
			}
			if (CurBarTime == 1 && m_secondsToFill != m_defaultSecondsToFill) {
				m_secondsToFill = m_defaultSecondsToFill;
			}
		}
	}
	
	protected virtual void OnDestroy()
	{
		DifficultyManager.RemoveListener( this );
	}
	
	/// <summary>
	/// Sets the hint recharge time even during a skip phase; Update then moves the default to the
	/// minigame time and applies it once the bar is full.
	/// </summary>
	public void DifficultyChanged () {
		m_secondsToFill = DifficultyManager.s_hintRecharge;
		m_defaultSecondsToFill = m_secondsToFill;
	}
}
#endregion
