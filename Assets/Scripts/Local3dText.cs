/*
 * Fills a TextMesh from a TaggedText. In play mode the text is looked up through LocalText and
 * refreshed when the reference changes. In the editor the raw text, with escapes interpreted, is
 * shown every frame.
 */
using UnityEngine;

[AddComponentMenu("Text/Local 3D Text")]
[ExecuteInEditMode]
[RequireComponent(typeof(TextMesh))]
[RequireComponent(typeof(MeshRenderer))]
public class Local3dText : MonoBehaviour
{
  public TaggedText m_text;
  public TextMesh m_textMesh;
  
  private TaggedText m_oldText;

  /// <summary>
  /// Unity calls Reset when the component is added or reset in the editor, which links the sibling
  /// TextMesh.
  /// </summary>
  public void Reset()
  {
    m_textMesh = GetComponent<TextMesh>();
  }

  public void Start()
  {
    UpdateTextMesh();
  }

  protected void Update()
  {
    if( Application.isPlaying )
    {
      if(m_text != m_oldText)
      {
        m_oldText = m_text;
        UpdateTextMesh();
      }
    }
    else
    {
      string test = m_text != null ? Stringx.InterpretEscapeStrings(m_text.text) : string.Empty;
      if(m_textMesh.text != test)
        m_textMesh.text = test;
    }
  }

  protected void UpdateTextMesh()
  {
    m_textMesh.text = m_text != null ? LocalText.Get( Stringx.InterpretEscapeStrings( m_text.text ) ) : string.Empty;
  }
}
