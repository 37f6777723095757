/*
 * Asset holding a tag and a text; StateChangeButton passes its text to LocalText.Get as the label
 * key.
 */
using UnityEngine;

public class TaggedText : ScriptableObject 
{
    public string tag;
    public string text;
}
