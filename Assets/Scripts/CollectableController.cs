/*
 * Singleton that shows a progress popup when collectable egg or bean flags turn true, and
 * remembers which scene to return to from the collectable scenes. It subscribes to every flag.
 * Each popup coroutine counts the flags that are set and unsubscribes from them, so each item
 * notifies once. ResetCollectables subscribes to all flags again and recounts the baseline. Eggs
 * are tracked until m_SEComplete is set, and beans after that.
 */
using UnityEngine;
using System.Collections;

public class CollectableController : MonoBehaviour, IProfileDependent, IStateListener
{
	/// <summary>
	/// The first instance to wake becomes s_instance and registers with ProfileManager; later
	/// instances still subscribe in Start.
	/// </summary>
	private static CollectableController s_instance;
	
	private bool init = false;
	public StateBool[] m_collectableEggsStateBools;
	public StateBool[] m_collectableBeansStateBools;
	public StateBool m_SEComplete;
	
	public TaggedText m_eggText;
	public TaggedText m_beanText;
	public PixelCorrectSpriteText m_line;
	public PixelCorrectSpriteText m_progress;
	public Animation m_popup;
	public AudioClip[] m_popupSounds;
	public float m_popupDelay = 1f;
	
	private string prevScene = string.Empty;
	
	private int prevEggCount = 0;
	private int prevBeanCount = 0;
	
	private bool m_canPopup;
	private bool m_popupRunning;
	
	public void Awake()
	{
		if(s_instance == null)
		{
			s_instance = this;
			ProfileManager.RegisterDependent(this);
		}
	}
	public void Start()
	{
		if(!init)
		{
			foreach(StateBool sb in m_collectableEggsStateBools)
			{
				StateManager.Subscribe(sb, this);
			}
			
			foreach(StateBool sb in m_collectableBeansStateBools)
			{
				StateManager.Subscribe(sb, this);
			}
			init=true;
		}
		
		
	}
	
	public void OnDestroy()
	{
		foreach(StateBool sb in m_collectableEggsStateBools)
		{
			StateManager.Unsubscribe(sb,(IStateListener)this);
		}
		
		foreach(StateBool sb in m_collectableBeansStateBools)
		{
			StateManager.Unsubscribe(sb,(IStateListener)this);
		}
	}
	
	public static void SetPrevScene(string ps)
	{
		// Collectable scenes are never stored, so moving between them keeps the earlier scene.
		// Going Hall, then Eggs, then Beans still returns to Hall.
		if(ps != "Collectable - Beans" && ps != "Collectable - Eggs")
			s_instance.prevScene = ps;
		
	}
	
	public static void Return()
	{
		if(s_instance.prevScene!=string.Empty)
		{
			SceneLoader.LoadSceneThroughBlack(s_instance.prevScene);
			SetPrevScene(string.Empty);
		}
		else
		{
			Debug.LogError("No Previous Scene!");	
		}
	}
	
	public void OnStateChange()
	{
		StartCoroutine(_Popup());
		
	}
	public void ProfileReset()
	{
		
	}
	
	public static void ResetCollectables()
	{
		if(s_instance!=null)
		{
			s_instance.Reset();
		}
	}
	
	private void Reset()
	{
		prevEggCount = 0;
		prevBeanCount = 0;
		foreach(StateBool sb in m_collectableEggsStateBools)
		{
			StateManager.Subscribe(sb,(IStateListener)this);
			if(sb.Value){prevEggCount++;}
		}
		
		foreach(StateBool sb in m_collectableBeansStateBools)
		{
			StateManager.Subscribe(sb,(IStateListener)this);
			if(sb.Value){prevBeanCount++;}
		}
	}
	
	public IEnumerator _Popup()
	{
		int eggCount = 0;
		int beanCount = 0;
		foreach(StateBool sb in m_collectableEggsStateBools)
		{
			if(sb.Value){eggCount++;StateManager.Unsubscribe(sb,(IStateListener)this);}
		}
		
		foreach(StateBool sb in m_collectableBeansStateBools)
		{
			if(sb.Value){beanCount++;StateManager.Unsubscribe(sb,(IStateListener)this);}
		}
		
		// && binds tighter than ||. Before m_SEComplete, only a higher egg count triggers; after
		// it, only a higher bean count. With 3 of 10 eggs set and prevEggCount at 2, the popup
		// shows 3/10.
		if(!m_SEComplete.Value && eggCount > prevEggCount || m_SEComplete.Value && beanCount > prevBeanCount)
		{
			// The counts update before waiting, so a queued coroutine compares against the new
			// baseline.
			prevEggCount = eggCount;
			prevBeanCount = beanCount;
			
			// Later popups wait here until the running one finishes.
			while(m_popupRunning)
			{
				yield return null;	
			}
			
			if(!m_SEComplete.Value)
			{
				m_line.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_eggText.text));
				m_progress.Text = eggCount+"/"+m_collectableEggsStateBools.Length;
			}
			else if(m_SEComplete.Value)
			{
				m_line.Text = LocalText.Get(Stringx.InterpretEscapeStrings(m_beanText.text));
				m_progress.Text = beanCount+"/"+m_collectableBeansStateBools.Length;
				
				
			}
			
			m_popupRunning=true;
			
			if(m_popupSounds.Length > 0)
			{
				AudioManager.PlaySFX(m_popupSounds);
			}
			
			m_popup.Play("PopUpOut");
			
			yield return null;
			
			while(m_popup.isPlaying)
			{
				yield return null;	
			}
			
			yield return new WaitForSeconds(m_popupDelay);
			
			m_popup.Play("PopUpIn");
			
			yield return null;
			
			while(m_popup.isPlaying)
			{
				yield return null;
			}
			m_popupRunning=false;
			
			yield return null;
			
		}
	}
}
