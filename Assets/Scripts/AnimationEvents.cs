/*
 * Receives animation events: each private method is called by name from events on clips played on
 * this object. Each uses the event's string or object parameter, or the arrays set in the
 * inspector, to choose what to play, emit or load.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("Miscellaneous/Animation Utils/Animation Events")]
public class AnimationEvents : MonoBehaviour {
	
	
	public ParticleEmitter[] m_particleEmitters;
	public SpriteAnimation[] m_spriteAnimations;
	public AudioClip[] m_audioClips;
	
	
	// Events
	
	private IEnumerator WhiteOutToNode(string sceneName)
	{
		// Kept across the node load so this coroutine can go on to fade back in and then destroy
		// its own object.
		DontDestroyOnLoad(this);
		SkippableLockout.Add();
		
		yield return FullscreenFader.FadeToWhite();
		
		Node.LoadNode(sceneName);
		
		SkippableLockout.Subtract();
		
		yield return FullscreenFader.FadeFromWhite();
		
		Destroy(gameObject);
	}
	
	
	private void JumpToNode(string sceneName)
	{
		SkippableLockout.Add();
		
		Node.LoadNode(sceneName);
		
		SkippableLockout.Subtract();
		
		Destroy(gameObject);
	}
	
	
	private void PlaySubtitle(AnimationEvent ae)
	{
		// The event's object parameter must be a SubtitledAudio, because any other type makes this
		// cast throw.
		var sa = (SubtitledAudio) ae.objectReferenceParameter;
		Subtitles.PlaySubtitle(sa);
	}
	
	private void PlaySFX(AnimationEvent ae)
	{
		AudioClip a = (AudioClip) ae.objectReferenceParameter;
		AudioManager.PlaySFX(a, true);
	}
	
	private void PlayRandomClip()
	{
		AudioManager.PlaySFX(m_audioClips, true);
	}
	
	private void FireParticleSystem(AnimationEvent ae)
	{
		// Emits from every listed emitter whose name equals the event's string, so nothing emits
		// when no name matches.
		foreach (ParticleEmitter pe in m_particleEmitters)
		{
			if (pe.name == ae.stringParameter)
				pe.Emit();
		}
	}
	
	private void FireAllParticleSystems(AnimationEvent ae)
	{
		ParticleEmitter[] pes = GetComponentsInChildren<ParticleEmitter>();
		for (int i=0; i<pes.Length; i++)
		{
			pes[i].Emit();
		}
	}
	
	private void StartAllSpriteAnimations(AnimationEvent ae)
	{
		SpriteAnimation[] anims = GetComponentsInChildren<SpriteAnimation>();
		for (int i=0; i<anims.Length; i++)
		{
			anims[i].Play();
		}
	}
	
	private void StartSpriteSequence(AnimationEvent ae)
	{
		foreach (SpriteAnimation sa in m_spriteAnimations)
		{
			if (sa.name == ae.stringParameter)
				sa.Play();
		}
	}
}
