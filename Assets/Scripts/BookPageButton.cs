/*
 * A page arrow whose Show setter, set by Book.CheckPageButtons, blanks its sprite and moves it to
 * the Ignore Raycast layer when hidden; a press turns the book back or forward one page according
 * to m_prevPage.
 */
using UnityEngine;

public class BookPageButton : MonoBehaviour
{
    public bool m_prevPage;
    public SpriteUV m_spriteUV;
    protected Sprite m_sprite;
    
    public bool Show
    {
        set
        {
            // Show relies on Awake having cached m_sprite.
            if (value == true)
            {
                m_sprite.SetSpriteUV(m_spriteUV);
                gameObject.layer = 0;
            }
            else
            {
                m_sprite.SetSpriteUV(null);
                gameObject.layer = 2;
            }
        }
    }
    
    public void Awake()
    {
        m_sprite = GetComponent<Sprite>();
    }

    public void OnInputDown(Vector2 position)
    {
        if (m_prevPage) Book.PrevPage();
        else Book.NextPage();
    }
}
