using UnityEngine;
using System.Collections;

/// <summary>
/// The base of the puzzle minigames. A puzzle takes input while it is Active. Subclasses say when
/// it can be active (CanBeActive), set Active on their own state changes, and start OnCompleted
/// once solved; the completion queue then sets the puzzle's complete state.
/// While active, the puzzle is the registered puzzle: the help button asks it for help, the hint
/// button charges its skip meter and skips it (IHintUser), and the instruction panel shows its
/// instruction text.
/// </summary>
public class Puzzle : MonoBehaviour, IHintUser, ISkippable
{
	// Data ---

	/// Runs once when the puzzle is solved or skipped; it sets the puzzle's complete state.
	public ActionQueue m_actionQueueOnCompleted;

	/// The instruction shown in the hint panel while the puzzle is active (optional).
	public TaggedText m_instructionText;

	static Puzzle s_activePuzzle;

	bool m_active;
	bool m_completionStarted;

	// Properties ---

	/// <summary>
	/// The puzzle registered as running, or null.
	/// </summary>
	public static Puzzle ActivePuzzle
	{
		get { return s_activePuzzle; }
	}

	/// <summary>
	/// Setting true registers the puzzle (unless it sits in a closed zoomup), setting false
	/// unregisters it. Setting the same value again is harmless. Once completion has started the
	/// puzzle stays inactive.
	/// </summary>
	public bool Active
	{
		get { return m_active; }
		protected set
		{
			m_active = value && !m_completionStarted;
			if (m_active) {
				Register();
			} else {
				Unregister();
			}
		}
	}

	/// <summary>
	/// Whether the puzzle may take input now; subclasses add their own conditions.
	/// </summary>
	public virtual bool CanBeActive
	{
		get { return true; }
	}

	public virtual bool HelpAvailable
	{
		get { return false; }
	}

	/// <summary>
	/// The legacy hint meter (HintStatus) writes the running puzzle's skip meter through this.
	/// </summary>
	public float HintFillFactor
	{
		set { HintController.ChargeProgress = value; }
	}

	// Methods ---

	/// <summary>
	/// Subclasses call this last, once what CanBeActive reads exists.
	/// </summary>
	protected virtual void Start()
	{
		Active = CanBeActive;
	}

	protected virtual void Update()
	{
	}

	protected virtual void OnDestroy()
	{
		Unregister();
	}

	void OnEnable()
	{
		if (m_active) {
			Register();
		}
	}

	void OnDisable()
	{
		Unregister();
	}

	/// <summary>
	/// A puzzle inside a zoomup registers when its zoomup opens, and becomes active then if it can
	/// (a puzzle may require its zoomup to be the current one).
	/// </summary>
	void OnZoomupFinishedOpening()
	{
		if (m_active || CanBeActive) {
			Active = true;
		}
	}

	void OnZoomupStartedClosing()
	{
		Unregister();
	}

	/// <summary>
	/// Deactivates the puzzle, waits while the profile is locked, then runs the completion queue.
	/// Runs once only, and not at all for a puzzle that can no longer be active (already solved).
	/// </summary>
	protected virtual IEnumerator OnCompleted()
	{
		if (m_completionStarted || !CanBeActive) {
			yield break;
		}
		m_completionStarted = true;
		Active = false;

		while (ProfileLock.Locked) {
			yield return null;
		}

		if (m_actionQueueOnCompleted) {
			yield return m_actionQueueOnCompleted.StartActionQueue();
		} else {
			Debug.LogWarning(name + " completed, but has no completion queue");
		}
	}

	/// <summary>
	/// Completes the puzzle at once.
	/// </summary>
	public virtual void Skip()
	{
		StartCoroutine(OnCompleted());
	}

	public virtual void OnHelpRequest()
	{
	}

	/// <summary>
	/// The hint button skips an active puzzle, unless a skippable animation is running.
	/// </summary>
	public HintMode GetHintMode()
	{
		return (m_active && !SkippableLockout.Active) ? HintMode.SKIP : HintMode.CANTSKIP;
	}

	public HintUsageMode OnHintRequest()
	{
		Skip();
		return HintUsageMode.CONSUME;
	}

	/// <summary>
	/// A puzzle inside a zoomup counts as running only while that zoomup is the open one.
	/// </summary>
	bool InClosedZoomup()
	{
		for (Transform t = transform; t != null; t = t.parent) {
			Zoomup zoomup = t.GetComponent<Zoomup>();
			if (zoomup) {
				return zoomup != Zoomup.Current;
			}
		}
		return false;
	}

	void Register()
	{
		if (ReferenceEquals(s_activePuzzle, this) || InClosedZoomup()) {
			return;
		}
		s_activePuzzle = this;
		PuzzleHelp.RegisteredPuzzle = this;
		HintController.RegisteredHintUser = this;
		HintStatus.RegisteredHintUser = this;

		// ShowText needs the panel to exist.
		if (m_instructionText != null && FindObjectOfType(typeof(HintInstruction))) {
			HintInstruction.ShowText(m_instructionText);
		}
	}

	void Unregister()
	{
		if (!ReferenceEquals(s_activePuzzle, this)) {
			return;
		}
		s_activePuzzle = null;
		if (ReferenceEquals(PuzzleHelp.RegisteredPuzzle, this)) {
			PuzzleHelp.RegisteredPuzzle = null;
		}
		if (ReferenceEquals(HintController.RegisteredHintUser, this)) {
			HintController.RegisteredHintUser = null;
		}
		if (ReferenceEquals(HintStatus.RegisteredHintUser, this)) {
			HintStatus.RegisteredHintUser = null;
		}
	}
}
