/*
 * Ends a spawned tutorial object. If a TutorialWindow is present, its HideAndDie handles removal.
 * Otherwise the optional DestroyAQ action queue is started and the object is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(TutorialWindow))]
public class TutorialDestroyer : MonoBehaviour
{

    public ActionQueue DestroyAQ;

    public void DestoryTutorial()
    {
        if (GetComponent<TutorialWindow>())
        {
            GetComponent<TutorialWindow>().HideAndDie();
        }
        else
        {
            if(DestroyAQ != null)
            {
                DestroyAQ.StartActionQueue();
            }
            Destroy(gameObject);
        }
    }
}
