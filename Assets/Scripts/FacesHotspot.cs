/*
 * A face tile that cycles through Pieces on each tap, wrapping back to the first, and shows the
 * matching PiecesGlows entry on GlowSprite. Each tap calls Lockout, which restarts the
 * controller's 0.2-second delayed completion check, so only the last of several quick taps leads
 * to a check. Complete reports whether the current index equals TargetPos.
 */
using UnityEngine;
using System.Collections.Generic;

public class FacesHotspot : MonoBehaviour 
{
    public FacesController Controller;
    public int StartPos;
    public int TargetPos;
    private int CurrentPos;
    /// <summary>
    /// Replaced by Pieces.Count in Start.
    /// </summary>
    int MaxPos = 3;

    public List<SpriteUV> Pieces;
    public List<SpriteUV> PiecesGlows;

    public Sprite GlowSprite;
    private Sprite TargetSprite;

    public AudioClip Change;

    void Start () 
    {
        CurrentPos = StartPos;
        MaxPos = Pieces.Count;
        TargetSprite = GetComponent<Sprite>();
        TargetSprite.SetSpriteUV(Pieces[CurrentPos]);
        // PiecesGlows needs at least as many entries as Pieces, since both are indexed by
        // CurrentPos.
        GlowSprite.SetSpriteUV(PiecesGlows[CurrentPos]);
    }

    void OnInputDown()
    {
        // Taps are ignored while the puzzle is inactive or already solved.
        if (!Controller.Active || Controller.m_puzzleCompleteState.Value)
        {
            return;
        }
        CurrentPos++;
        if (Change != null)
        {
            AudioManager.PlaySFX(Change);
        }
        // Example: with 3 pieces, CurrentPos goes 2 to 3, then wraps to 0.
        if (CurrentPos >= MaxPos)
        {
            CurrentPos -= MaxPos;
        }
        TargetSprite.FadeToSpriteUV(Pieces[CurrentPos], 0.2f);
        GlowSprite.SetSpriteUV(PiecesGlows[CurrentPos]);
        Controller.Lockout();
    }

    public bool Complete()
    {
        if (CurrentPos == TargetPos)
        {
            return true;
        }
        return false;
    }
}
