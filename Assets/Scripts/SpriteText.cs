using UnityEngine;

/// <summary>
/// A text label drawn in the world with the renderer's font material, so callers fade or swap it
/// through renderer.material like any sprite. Setting Text redraws it at once. On an object with
/// a TextMesh the text goes to the TextMesh. Otherwise the component builds the object's mesh
/// (MeshFilter) itself: one quad per character from a bitmap font texture laid out as a grid of
/// m_glyphColumns x m_glyphRows cells in character-code order, rows from the top (in a 16 x 16
/// grid, code 65 'A' is column 1 of row 4, counting from 0). Characters run m_characterWidth
/// apart in lines m_lineHeight apart (world units, one per pixel), placed around the object by
/// m_anchor; each line is aligned to the anchor's side. The mesh bounds give the text's size.
/// </summary>
[AddComponentMenu("Text/Sprite Text")]
[RequireComponent(typeof(MeshRenderer))]
public class SpriteText : MonoBehaviour
{
    // Data ----------------------------------------------------------------------

    [SerializeField]
    protected string m_text = string.Empty;

    public float m_characterWidth = 8.0f;
    public float m_lineHeight = 16.0f;
    public TextAnchor m_anchor = TextAnchor.MiddleCenter;
    public int m_glyphColumns = 16;
    public int m_glyphRows = 16;

    // Properties ----------------------------------------------------------------

    public string Text
    {
        get { return m_text; }
        set
        {
            m_text = value ?? string.Empty;
            Refresh();
        }
    }

    // Messages ------------------------------------------------------------------

    protected void Awake()
    {
        Refresh();
    }

    // Methods -------------------------------------------------------------------

    /// <summary>
    /// Where a line or the block starts, in local units. PixelCorrectSpriteText rounds it.
    /// </summary>
    protected virtual float Snap(float offset)
    {
        return offset;
    }

    protected void Refresh()
    {
        TextMesh textMesh = GetComponent<TextMesh>();
        if (textMesh != null)
        {
            textMesh.text = m_text;
            return;
        }

        BuildMesh();
    }

    protected void BuildMesh()
    {
        MeshFilter filter = GetComponent<MeshFilter>();
        if (filter == null)
        {
            filter = gameObject.AddComponent<MeshFilter>();
        }

        // MeshFilter.mesh is this filter's own mesh (made on first read), so copies made from
        // one prefab never share the text mesh.
        Mesh mesh = filter.mesh;
        mesh.Clear(false);

        string[] lines = m_text.Replace("\r", string.Empty).Split('\n');

        int glyphCount = 0;
        foreach (string line in lines)
        {
            foreach (char c in line)
            {
                if (HasGlyph(c))
                {
                    ++glyphCount;
                }
            }
        }

        float blockHeight = lines.Length * m_lineHeight;
        // TextAnchor runs Upper/Middle/Lower x Left/Center/Right, so its column and row say how far
        // along the text (from the left) and down it (from the top) the anchor lies: 0, 0.5 or 1.
        float alongX = (int)m_anchor % 3 * 0.5f;
        float downY = (int)m_anchor / 3 * 0.5f;

        Vector3[] vertices = new Vector3[glyphCount * 4];
        Vector2[] uvs = new Vector2[glyphCount * 4];
        int[] triangles = new int[glyphCount * 6];

        int glyph = 0;
        float top = Snap(downY * blockHeight);
        for (int lineIndex = 0; lineIndex < lines.Length; ++lineIndex)
        {
            string line = lines[lineIndex];
            float lineTop = top - lineIndex * m_lineHeight;
            float left = Snap(-alongX * line.Length * m_characterWidth);

            for (int i = 0; i < line.Length; ++i)
            {
                char c = line[i];
                if (!HasGlyph(c))
                {
                    continue;
                }

                float x = left + i * m_characterWidth;
                int v = glyph * 4;
                // Top left, top right, bottom left, bottom right, as Sprite builds its quads.
                vertices[v + 0] = new Vector3(x, lineTop, 0.0f);
                vertices[v + 1] = new Vector3(x + m_characterWidth, lineTop, 0.0f);
                vertices[v + 2] = new Vector3(x, lineTop - m_lineHeight, 0.0f);
                vertices[v + 3] = new Vector3(x + m_characterWidth, lineTop - m_lineHeight, 0.0f);

                int column = c % m_glyphColumns;
                int row = c / m_glyphColumns;
                float u0 = (float)column / m_glyphColumns;
                float u1 = (float)(column + 1) / m_glyphColumns;
                float v0 = 1.0f - (float)row / m_glyphRows;
                float v1 = 1.0f - (float)(row + 1) / m_glyphRows;
                uvs[v + 0] = new Vector2(u0, v0);
                uvs[v + 1] = new Vector2(u1, v0);
                uvs[v + 2] = new Vector2(u0, v1);
                uvs[v + 3] = new Vector2(u1, v1);

                int t = glyph * 6;
                triangles[t + 0] = v + 0;
                triangles[t + 1] = v + 1;
                triangles[t + 2] = v + 2;
                triangles[t + 3] = v + 2;
                triangles[t + 4] = v + 1;
                triangles[t + 5] = v + 3;

                ++glyph;
            }
        }

        mesh.vertices = vertices;
        mesh.uv = uvs;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
    }

    /// <summary>
    /// Characters outside the font grid, and blanks, take up their place but draw nothing.
    /// </summary>
    protected bool HasGlyph(char c)
    {
        return !char.IsWhiteSpace(c) && c < m_glyphColumns * m_glyphRows;
    }
}
