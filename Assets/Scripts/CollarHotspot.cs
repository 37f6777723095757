/*
 * One piece of the collar puzzle. At Start it stores its sprite's UV and clears it, which hides
 * the piece. A tap locks the controller, fades the piece in and, 0.2 s later, reports its Position
 * through Unlock before fading out. When the controller replays the pattern, Show displays the
 * piece for 0.5 s, fades it out and then calls Next so playback moves on.
 */
using UnityEngine;
using System.Collections;

public class CollarHotspot : MonoBehaviour
{
    public CollarController Controller;
    public int Position;

    SpriteUV PieceUV;
    public Sprite PieceSprite;
    public AudioClip ClickClip;

    void Start()
    {
        PieceUV = PieceSprite.GetSpriteUV();
        PieceSprite.SetSpriteUV(null);
    }

	void OnInputDown()
    {
        // Taps are ignored while the puzzle is inactive, already solved, or locked by another tap
        // or a replay.
        if (!Controller.Active || Controller.m_puzzleCompleteState.Value || Controller.Locked)
        {
            return;
        }
        // Locking first makes other taps wait until Unlock or a replay clears Locked.
        Controller.Lock();
        if (ClickClip != null)
        {
            AudioManager.PlaySFX(ClickClip);
        }
        PieceSprite.FadeToSpriteUV(PieceUV, 0.2f);
        StartCoroutine("FadeOut");
    }

    public void Show()
    {
        PieceSprite.FadeToSpriteUV(PieceUV, 0.2f);
        StartCoroutine("FadeOutShow");
    }

    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(0.2f);
        // Unlock runs before the fade-out, so a replay started there can overlap this piece
        // fading.
        Controller.Unlock(Position);
        yield return new WaitForSeconds(0.2f);
        PieceSprite.FadeToSpriteUV(null, 0.1f);
    }

    IEnumerator FadeOutShow()
    {
        yield return new WaitForSeconds(0.5f);
        PieceSprite.FadeToSpriteUV(null, 0.1f);
        yield return new WaitForSeconds(0.1f);
        Controller.Next();
    }
}
