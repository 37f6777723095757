/*
 * Plays a list of Animation components one after another. Start hides every queued object.
 * _PlayQueue then starts each item and waits for its clip length minus its overlap before starting
 * the next, while PlayAndCleanUp shows, plays and hides each item. Stop sets a flag that both
 * loops check.
 */
using UnityEngine;
using System.Collections;


[System.Serializable]
public class AnimationQueueItem
{
	public string name;
	public Animation m_animation;
	public float m_endOverlapTime;
}


[AddComponentMenu("Game Building/Animation Queue Player")]
public class AnimationQueuePlayer : MonoBehaviour
{
	public bool m_playOnStart = true;
	public int m_testingStartPoint;
	public AnimationQueueItem[] m_queue;
	private bool m_done;
	
	
	/// <summary>
	/// Total running time of the queue: clips of 2 s and 3 s, each with 0.5 s overlap, give 1.5 +
	/// 2.5 = 4 s.
	/// </summary>
	public float Length
	{
		get
		{
			float length = 0;
			for (int i=0; i<m_queue.Length; i++)
				length += m_queue[i].m_animation.clip.length - m_queue[i].m_endOverlapTime;
			return length;
		}
	}
	
	
	public Coroutine PlayQueue()
	{
		return StartCoroutine(_PlayQueue());
	}
	
	
	protected IEnumerator _PlayQueue()
	{
		for (int i=0; i<m_queue.Length; i++)
		{
			StartCoroutine(PlayAndCleanUp(m_queue[i].m_animation));
			yield return new WaitForSeconds(m_queue[i].m_animation.clip.length - m_queue[i].m_endOverlapTime);
			// Checked only after each wait, so Stop ends the queue at the next item boundary.
			if (m_done)
				yield break;
		}
	}
	
	
	public void Stop()
	{
		m_done = true;
	}
	
	
	private void Awake()
	{
		for (int i=0; i<m_queue.Length; i++)
		{
			if (m_queue[i].m_animation.playAutomatically)
				Debug.LogWarning("Animation on GameObject " + m_queue[i].m_animation.gameObject.name
					+ " is set to play automatically instead of waiting for"
					+ " its turn from " + gameObject.name);
		}
	}
	
	
	private void Start()
	{
		for (int i=0; i<m_queue.Length; i++)
		{
			m_queue[i].m_animation.gameObject.SetActiveRecursively(false);
		}
		
		if (m_playOnStart)
			PlayQueue();
	}
	
	
	private IEnumerator PlayAndCleanUp(Animation a)
	{
		a.gameObject.SetActiveRecursively(true);
		a.Play();
		float endTime = Time.time + a.clip.length;
		while (Time.time < endTime && !m_done)
		{
			yield return 1;
		}
		a.gameObject.SetActiveRecursively(false);
	}
}
