/*
 * Plays a SpriteSequence on the sibling Sprite by handing it one frame at a time, and each change
 * starts a crossfade lasting m_secondsPerFrame * m_fadingFactor. Playback either follows a legacy
 * Animation clip's time or counts its own time. An id bumped on every start and on Stop ends older
 * playback loops at their next check. With m_useOffsets the object's local x and y follow the
 * sequence's per-frame offsets, so offsets must be at least as long as sprites.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Game Building/Sprite Animation")]
[RequireComponent(typeof(Sprite))]
public class SpriteAnimation : MonoBehaviour
{
    protected int m_currentCoroutineID = 0;

    protected int GetNewCoroutineID()
    {
        return ++m_currentCoroutineID;
    }

    protected int CurrentCoroutineID
    { //read-only
        get { return m_currentCoroutineID; }
    }
	
    public SpriteSequence m_sequence;

	public float m_secondsPerFrame = 0.5f;
	public float m_fadingFactor = 0.5f;
	
	public Animation m_syncAnim;
	public AnimationClip m_syncClip;

    /// <summary>
    /// Example with 4 frames at 0.5 s: looping gives 2 s, since the wrap back to frame 0 takes a
    /// frame, and non-looping gives 1.5 s, since the first frame shows at time zero. With a sync
    /// clip set, its length is returned instead.
    /// </summary>
    public float Duration
    {
        get
        {
			if (m_sequence == null)
				return 0;
		
            if (m_syncAnim != null && m_syncClip != null)
            {
                return m_syncClip.length;
            }
			
            if (m_loop)
            {
                return m_secondsPerFrame * m_sequence.sprites.Length;
            }
            else
            {
                return m_secondsPerFrame * (m_sequence.sprites.Length - 1);
            }
        }
    }
	
	public bool m_playOnAwake = false;
    public bool m_loop = false;
    public bool m_useOffsets = false;

    protected bool m_playing = false;

    public bool Playing
    {
        get
        {
            return m_playing;
        }
    }

	protected void Awake()
	{
		if (m_playOnAwake)
		{
			Play();	
		}
	}
	
	/// <summary>
	/// Rejects a non-positive frame time, since _SmoothPlay's while (deltaTime &gt;=
	/// m_secondsPerFrame) would never end; uses the synced player when m_syncAnim is set.
	/// </summary>
	public Coroutine Play()
	{
        if (m_secondsPerFrame <= 0)
        {
            Debug.LogError("Animation has 0 SPF: " + gameObject.name);
            return null;
        }
		if (m_syncAnim!=null)
		{
			return StartCoroutine(_SyncPlay());	
		}
		return StartCoroutine(_SmoothPlay());	
	}

    /// <summary>
    /// Waits frame by frame until the clip's state is playing or its normalized time is exactly 1,
    /// then shows frame 0 and follows the clip until it stops.
    /// </summary>
    protected IEnumerator _SyncPlay()
    {
        int id = GetNewCoroutineID();
        Sprite sprite = GetComponent<Sprite>();


        AnimationState playingState = m_syncAnim[m_syncClip.name];
        float t = Time.time;
        while (playingState != null && !m_syncAnim.IsPlaying(playingState.name) && playingState.normalizedTime != 1)
        {
            if (id != CurrentCoroutineID)
                yield break;
            yield return null;
        }

        t = Time.time;
        if (m_useOffsets)
        {
            transform.localPosition = new Vector3(
                m_sequence.offsets[0].x,
                m_sequence.offsets[0].y,
                transform.localPosition.z);
        }
        sprite.SetSpriteUV(m_sequence.sprites[0]);

        m_playing = true;
        int curFrame = 0, prevFrame = -1;
        do
        {
            if (id != CurrentCoroutineID)
            {
                yield break;
            }

            if (m_sequence != null && m_sequence.sprites.Length > 0)
            { //frame skipping version. "Real time" animation would be better for framerate related events
                // Example: 8 frames at normalized time 1.3 gives 0.3 * 8 = 2.4, frame 2; at 0.95
                // it gives 7.6, which rounds to 8 and is clamped to 7. A fade starts only when the
                // frame changes.
                curFrame = Mathf.Clamp(Mathf.RoundToInt((playingState.normalizedTime % 1) * m_sequence.sprites.Length), 0, m_sequence.sprites.Length - 1);
                if (curFrame != prevFrame)
                {
                    prevFrame = curFrame;
                    if (m_useOffsets)
                    {
                        transform.localPosition = new Vector3(
                            m_sequence.offsets[curFrame].x,
                            m_sequence.offsets[curFrame].y,
                            transform.localPosition.z);
                    }
                    sprite.FadeToSpriteUV(m_sequence.sprites[curFrame], m_secondsPerFrame * m_fadingFactor);
                }
                yield return 1;
            }
        } while (m_syncAnim != null && playingState != null && m_syncAnim.IsPlaying(playingState.name));

        m_playing = false;
    }
	
    /// <summary>
    /// Accumulates elapsed time and advances one frame per m_secondsPerFrame, so a slow frame skips
    /// ahead: at 0.1 s per frame, a 0.25 s gap advances two frames and carries 0.05 s. A
    /// non-looping run clamps to the last frame, shows it and exits; a looping run wraps to frame
    /// 0.
    /// </summary>
    protected IEnumerator _SmoothPlay()
    {
        int id = GetNewCoroutineID();
        Sprite sprite = GetComponent<Sprite>();

        if (m_useOffsets)
        {
            transform.localPosition = new Vector3(
                m_sequence.offsets[0].x,
                m_sequence.offsets[0].y,
                transform.localPosition.z);
        }
        sprite.SetSpriteUV(m_sequence.sprites[0]);
        m_playing = true;
		bool updateFrame = false;
        do
        { //Standard animation (non-synced)
            float lastTime = Time.time;
            float deltaTime = 0;
            int i = 0;
			bool done = false;
            while (m_sequence != null && i < m_sequence.sprites.Length)
            {
                if (id != CurrentCoroutineID)
                {
                    yield break;
                }

                deltaTime += Time.time - lastTime;
				while(deltaTime >= m_secondsPerFrame)
				{
	                i++;
	                if (i >= m_sequence.sprites.Length)
	                {
	                    if (m_loop)
	                    {
	                        i = 0;
	                    }
	                    else
	                    {
	                        i = m_sequence.sprites.Length - 1; //clamp to final frame
	                        done = true;
	                    }
	                }
	                deltaTime -= m_secondsPerFrame;
					updateFrame = true;
				}
				if (updateFrame)
				{
					int curFrame = Mathf.Clamp (i, 0, m_sequence.sprites.Length-1);
	                if (m_useOffsets)
	                {
	                    transform.localPosition = new Vector3(
	                        m_sequence.offsets[curFrame].x,
	                        m_sequence.offsets[curFrame].y,
	                        transform.localPosition.z);
	                }
					
	                sprite.FadeToSpriteUV(m_sequence.sprites[curFrame], m_secondsPerFrame * m_fadingFactor);
					updateFrame = false;
				}

                lastTime = Time.time;
                yield return 1;
				if (done)
					break;
            }
            i = 0;
        } while (m_loop);
        m_playing = false;
    }

    /// <summary>
    /// Sets frame 0 at once, then holds each later frame for m_secondsPerFrame of wall time,
    /// restarting from frame 0 when looping.
    /// </summary>
    protected IEnumerator _Play()
    {
        int id = GetNewCoroutineID();
        Sprite sprite = GetComponent<Sprite>();		


        sprite.SetSpriteUV(m_sequence.sprites[0]);
        m_playing = true;
        int i = 1;
        do
        {
            while (i < m_sequence.sprites.Length)
            {
                if (m_useOffsets)
                {
                    transform.localPosition = new Vector3(
                        m_sequence.offsets[i].x,
                        m_sequence.offsets[i].y,
                        transform.localPosition.z);
                }
                sprite.FadeToSpriteUV(m_sequence.sprites[i], m_secondsPerFrame * m_fadingFactor);

                float endTime = Time.time + m_secondsPerFrame;
                if (endTime <= Time.time)
                { //if SPF==0, just skip the frame and keep moving towards final frame
                    yield return 1;
                }
                else
                {
                    while (Time.time < endTime && id == CurrentCoroutineID)
                    { //keep playing this frame for SPF seconds
                        yield return 1;
                    }
                    if (id != CurrentCoroutineID)
                        yield break;
                }
                i++;
            }
            i = 0;
        } while (m_loop);
        m_playing = false;		
    }
	
    public Coroutine PlayBackwards()
    {
        return StartCoroutine(_PlayBackwards());
    }

    /// <summary>
    /// Sets the last frame at once and steps down to frame 0, holding each for m_secondsPerFrame
    /// and restarting from the last frame when looping.
    /// </summary>
    protected IEnumerator _PlayBackwards()
    {
        int id = GetNewCoroutineID();
        Sprite sprite = GetComponent<Sprite>();

        sprite.SetSpriteUV(m_sequence.sprites[m_sequence.sprites.Length - 1]);
        m_playing = true;
        int i = m_sequence.sprites.Length - 2;
        do
        {
            while (i >= 0)
            {
                if (m_useOffsets)
                {
                    transform.localPosition = new Vector3(
                        m_sequence.offsets[i].x,
                        m_sequence.offsets[i].y,
                        transform.localPosition.z);
                }
                sprite.FadeToSpriteUV(m_sequence.sprites[i], m_secondsPerFrame * m_fadingFactor);

                float endTime = Time.time + m_secondsPerFrame;
                if (endTime <= Time.time)
                    yield return 1;
                while (Time.time < endTime && id == CurrentCoroutineID)
                { //keep playing this frame for SPF seconds
                    yield return 1;
                }
                if (id != CurrentCoroutineID)
                    yield break;
                i--;
            }
            i = m_sequence.sprites.Length - 1;
        } while (m_loop);
        m_playing = false;
    }


    /// <summary>
    /// The new id makes every running loop exit at its next check; if playback was active, the
    /// sprite jumps to the last frame and the last offset.
    /// </summary>
    public void Stop()
    {
        GetNewCoroutineID();

        if (m_playing && m_sequence != null && GetComponent<Sprite>() != null)
        {
            GetComponent<Sprite>().SetSpriteUV(m_sequence.sprites[m_sequence.sprites.Length - 1]);
			
			if (m_useOffsets)
			{
				transform.localPosition = new Vector3(
					m_sequence.offsets[m_sequence.offsets.Length - 1].x,
					m_sequence.offsets[m_sequence.offsets.Length - 1].y,
					transform.localPosition.z);
			}
        }
        m_playing = false;
    }
}
