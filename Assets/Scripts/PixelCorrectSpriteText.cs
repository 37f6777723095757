using UnityEngine;

/// <summary>
/// A SpriteText whose lines start on whole pixels (world units) relative to the object, so on an
/// object at a whole-pixel position every character lands on the pixel grid instead of being
/// filtered across two pixels. Keep m_characterWidth and m_lineHeight whole numbers.
/// </summary>
[AddComponentMenu("Text/Pixel Correct Sprite Text")]
public class PixelCorrectSpriteText : SpriteText
{
    protected override float Snap(float offset)
    {
        return Mathf.Round(offset);
    }
}
