/*
 * Toggles the book when pressed and lights a new-entry glow while the GUI is visible and the book
 * is closed. The static CollectJournalItem uses the instance set in Awake to play a sound and fly
 * a temporary sprite copy of a picked-up item to the button, shrinking it to a quarter size, then
 * plays the button's animation. The returned Coroutine lets callers wait until the flight ends.
 */
using UnityEngine;
using System.Collections;

[AddComponentMenu("GUI/Book Button")]
public class BookButton : MonoBehaviour
{
    public Sprite m_newEntryGlow;
    public AudioClip m_journalItemAdded;
    public float m_attractRate;
    
    /// <summary>
    /// Set by the most recent Awake; CollectJournalItem needs one to have run.
    /// </summary>
    protected static BookButton s_instance;
    
    public static Coroutine CollectJournalItem(Transform trans, SpriteUV spriteUV, SpriteMaterial material)
    {
        AudioManager.PlaySFX(s_instance.m_journalItemAdded);
        return s_instance.StartCoroutine(s_instance._CollectJournalItem(trans, spriteUV, material));
    }
    
    protected void Awake() { s_instance = this; }
    
    private void OnButtonPressed()
    {
        Book.Open = !Book.Open;
    }
    
    private void Update()
    {
        if (m_newEntryGlow)
        {
            m_newEntryGlow.renderer.enabled = GameGUIManager.Visible && !Book.Open;
        }
    }
    
    private IEnumerator _CollectJournalItem(Transform trans, SpriteUV spriteUV, SpriteMaterial material)
    {
        if (trans == null)
        {
            Debug.LogWarning("Can't animate acquisition without transform.");
            yield break;
        }

        GameObject obj = new GameObject("Journal Pickup Actor", typeof(Sprite));
        Sprite spr = obj.GetComponent<Sprite>();
        spr.SpriteMaterial = material;
        spr.SetSpriteUV(spriteUV);
        spr.transform.position = trans.position;
        spr.transform.localScale = trans.localScale;
        spr.transform.eulerAngles = trans.eulerAngles;

        Vector3 startScale = obj.transform.localScale;
        Vector3 endScale = startScale * 0.25f;
        Vector3 start = obj.transform.position;
        // The flight starts 20 units below the button's z, whatever depth the item had.
        start.z = transform.position.z - (.2f * 100);
        
        float distance = (start - transform.position).magnitude;
        // Flight time is straight-line distance over m_attractRate units per second; e.g. 200
        // units at 400 gives 0.5 s.
        float duration = distance / m_attractRate;
        
        for (float t = 0; t < duration; t += Time.deltaTime)
        {
            // Ends the flight early if the sprite was destroyed by other code.
            if (!obj) break;
            
            float u = t / duration;
            
            // SmoothStep eases both ends; the last frame may stop just short of the button, and
            // the sprite is destroyed right after.
            obj.transform.position = Vector3.Lerp (start, transform.position, Mathf.SmoothStep (0f, 1f, u));
            obj.transform.localScale = Vector3.Lerp (startScale, endScale, Mathf.SmoothStep (0f, 1f, u));
            
            yield return 1;
        }
        
        if (obj) Destroy (obj);

        // The button's animation plays even when the flight ended early.
        animation.Play();
    }
}
