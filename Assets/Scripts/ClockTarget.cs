/*
 * One target the clock puzzle can show. Its hit state lives in a shared state flag, and its
 * renderer fades between fully transparent and half alpha. The puzzle runs _Show and _Hide as
 * coroutines of its own, and GetTarget supplies the angle band that the pendulum is tested
 * against.
 */
using UnityEngine;
using System.Collections;

public class ClockTarget : MonoBehaviour {
	
	[SerializeField] private StateBool m_stateVar;
	private StateVariableChecker m_stateVC;
	
	[SerializeField] private ClockParentPuzzle.TARGETS m_target;
	
	private bool Showing = false;
	
	public float m_fadeInTime = 0.45f;
	public float m_fadeOutTime = 0.45f;
	
	// The puzzle's Start asks IsWin, and may run before this Start.
	void Awake () {
		m_stateVC = new StateVariableChecker(m_stateVar);
	}
	
	// Use this for initialization
	void Start () {
		
		gameObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,0);
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public bool IsWin()
	{
		if ( m_stateVC.Check() )
		{
			return true;
		}
		
		return false;
		
	}
	
	public ClockParentPuzzle.TARGETS GetTarget()
	{
		return m_target;
	}
	
	public void SetHit()
	{
		m_stateVar.Value = true;
	}
	
	public void Show()
	{
		StartCoroutine(_Show());
	}
	
	public void Hide()
	{
		StartCoroutine(_Hide());
	}

	public IEnumerator _Show()
	{
		if ( Showing ) yield break;
		
		Showing = true;
		
		// The lockout count is held for the whole fade-in and released after it, so each Add here
		// is paired with one Subtract.
		SkippableLockout.Add();
		
		float startTime = Time.time;
		float p = 0;
		while ( p < 1 )
		{
			p = (Time.time - startTime)/m_fadeInTime;
			if ( p > 1 )
			{
				p = 1;
			}
			// Alpha is p times 0.5: with the 0.45 s default, 0.225 s into the fade gives an alpha
			// of 0.25.
			gameObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,p*0.5f);
			
			yield return 0;
		}
		
		Showing = false;
		
		SkippableLockout.Subtract();
	}

	public IEnumerator _Hide()
	{
		
		float startTime = Time.time;
		float p = 0;
		while ( p < 1 )
		{
			p = (Time.time - startTime)/m_fadeOutTime;
			if ( p > 1 )
			{
				p = 1;
			}
			gameObject.renderer.material.color = new Color(0.5f,0.5f,0.5f,0.5f-(p*0.5f));
			
			yield return 0;
		}
		
	}
}
