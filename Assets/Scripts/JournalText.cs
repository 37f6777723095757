/*
 * On Start, shows the localized text for the key, with escape sequences interpreted first.
 */
using UnityEngine;
using System.Collections;	// For IEnumerator.

[AddComponentMenu("")]
public class JournalText : MonoBehaviour {
	
	public string m_textKey;
	
	public SpriteText m_textDisplay;
	
	protected void Start() {
		m_textDisplay.Text = LocalText.Get( Stringx.InterpretEscapeStrings( m_textKey ) );
	}
}
