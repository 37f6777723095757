/*
 * Gives static access to a scene's ActionQueue: Awake registers the instance, and Go starts that
 * instance's queue.
 */
using UnityEngine;

[AddComponentMenu("")]
public class TitleActionQueue : MonoBehaviour
{
    protected static TitleActionQueue m_instance;

    public ActionQueue m_actionQueue;

    public static void Go()
    {
        // Unity's bool conversion also treats a destroyed instance as missing, so Go logs an error
        // and returns.
        if (!m_instance)
        {
            Debug.LogError("Not in the title scene / no instance");
            return;
        }

        m_instance.m_actionQueue.StartActionQueue();
    }

    private void Awake()
    {
        // Each Awake overwrites the reference, so the instance that awakened last wins.
        m_instance = this;
    }
}
