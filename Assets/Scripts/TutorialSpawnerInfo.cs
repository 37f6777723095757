/*
 * Extends the object spawner entry with an action queue to run when tutorials are disabled, and
 * with the zoomup the tutorial should be viewed in. Either may be null.
 */
using UnityEngine;
using System;

[Serializable]
public class TutorialSpawnerInfo : ObjectSpawnerInfo
{
    public ActionQueue m_altAQ;
    public Zoomup m_tutorialZoomup;

    public ActionQueue AltAQ { get { return m_altAQ; } set { m_altAQ = value; } }
    public Zoomup TutorialZoomup { get { return m_tutorialZoomup; } set { m_tutorialZoomup = value; } }
}
