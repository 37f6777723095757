using UnityEngine;
using System.Collections;

public class Hintable : MetastateControlled<HintableInfo>
{
	private string m_id;
	private bool m_canGlint = false;
	
	public HintType m_hintType;
	public int m_priority = 0;													// Determines which important items will glint first
	public string m_destination;
	public HintUsageMode m_hintCost = HintUsageMode.CONSUME;
	public bool m_glintEnabled = true;
	
	public string ID
	{
		get { return m_id; }
	}
	
	void Start()
	{
		m_id = Application.loadedLevelName + gameObject.name;
		HintController.AddHintable(this);
	}
	
	void OnDestroy()
	{
		HintController.RemoveHintable(m_id);
	}
	
	public override void OnMetaStateInit()
	{
		OnMetaStateTransition();
		base.OnMetaStateInit();
	}
	
	/// <summary>
	/// Zoomup hintables never glint. Inactive states stop the timer, and Navigation hints never
	/// start or stop it.
	/// </summary>
	public override void OnMetaStateTransition() // On Enable, we receive an un-ignorable call of this function.  (but only in metastates)
	{
		if((m_hintType != HintType.Navigation) && GameObjectUtils.FindTransformRoot(transform, "Zoomups") != "Zoomups" && !m_canGlint && CurrentStateInfo().m_hintActive && m_glintEnabled)
		{
			StartCoroutine(_StartGlintTimer());										// Enable this object's glint timer
		}
		else if((m_hintType != HintType.Navigation) && !CurrentStateInfo().m_hintActive)
		{
			m_canGlint = false;														// disable glint timer
		}
	}
	
	public IEnumerator _StartGlintTimer()
	{
		// The guard stops a second coroutine from starting, but a coroutine already waiting out
		// its delay sees m_canGlint reset to true and keeps running.
		if(m_canGlint)																// already started, so don't start again
		{
			yield break;															// Defensive Programming!
		}
		
		m_canGlint = true;
		while(m_canGlint)															// two mpethods of killing this: Disable() or OnMetaStateTransition();
		{				
			// Adds ±10% jitter so hintables don't glint in sync; a delay of 10 gives 9 to 11
			// seconds.
			float delay = Random.Range(0.9f * DifficultyManager.s_glintDelay, 1.1f * DifficultyManager.s_glintDelay);
			yield return new WaitForSeconds(delay);									// Wait 
			if(m_canGlint)
			{
				// Uses the first step's positions only, and needs at least one step in the current
				// state.
				HintDisplay.TryGlints(CurrentStateInfo().m_hintSteps[0].m_hintPositions);	// Glint!
			}
		}
	}
}

[System.Serializable]
public class HintableInfo : IMetaStateLinked
{
	public int msiID;						// MetaState ID Number
	public int StateID					// This is what's being implemented.
	{										// While we can allow StateBools to exert change
		get { return msiID; }				// We cannot allow game events to change
		set { msiID = value; }				// these numbers so that changing between scenes
	}										// don't affect this number.
	
	public bool m_hintActive = false;	// Whether or not to display the hint
	public HintStep[] m_hintSteps = new HintStep[0];			// If active, which hint sequence should be used.
}

[System.Serializable]
public class HintStep
{
	public HintTransition m_hintTransition = HintTransition.Step;
	
	public InventoryItem m_useItem = null;
	public SubtitledAudio m_hintSubtitle = null;
	public Transform[] m_hintPositions = new Transform[0];
}
