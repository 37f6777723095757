/*
 * Plays ObjectSound on a press and blocks repeat plays until 0.75 seconds after the next release.
 */
using UnityEngine;
using System.Collections;

public class ClickPlaySound : MonoBehaviour 
{
    public AudioClip ObjectSound;
    private bool SoundPlaying;

	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update ()
    { 
	}
	
    public void OnInputDown()
    {
        // SoundPlaying is cleared only by _DelayThisSound, so after a release any further press is
        // ignored for 0.75 seconds.
        if( !SoundPlaying)
        {
            AudioManager.PlaySFX(ObjectSound);
            SoundPlaying = true;
        }
    }

    public void OnInputUp()
    {
        if (SoundPlaying)
        {
            StartCoroutine(_DelayThisSound());
        }
    }

    IEnumerator _DelayThisSound()
    {
        yield return new WaitForSeconds(0.75f);
        SoundPlaying = false;
    }
}
