/*
 * One gallery item: its preview texture and the action queue run when Play is pressed.
 */
using UnityEngine;

[System.Serializable]
public class ExtrasMoviePlayerEntry
{
    #region Inspector Fields
    public Texture2D m_texture;
    public ActionQueue m_actionQueue;
    #endregion
}
