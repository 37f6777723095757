using UnityEngine;
using System;

/// <summary>
/// A texture that many sprites share; each SpriteUV names its region in an atlas. Sprites of the
/// same atlas and SpriteMaterial share one material, so they draw with the same state.
/// </summary>
public class Atlas : ScriptableObject
{
    public Texture2D texture;

    /// <summary>
    /// Made on first use, one per SpriteMaterial (indexed by the enum value); never saved.
    /// </summary>
    [NonSerialized]
    protected Material[] m_materials;

    /// <summary>
    /// The atlas material for this kind of sprite: the kind's shader (Sprite.GetShaderForMaterial)
    /// showing the atlas texture. It is made once and then returned each time; one destroyed
    /// meanwhile is made again. Null, with a warning, when the shader cannot be found.
    /// </summary>
    public Material GetMaterial(SpriteMaterial material)
    {
        if (m_materials == null)
        {
            m_materials = new Material[Enum.GetValues(typeof(SpriteMaterial)).Length];
        }

        int index = (int)material;
        if (m_materials[index] == null)
        {
            Shader shader = Sprite.GetShaderForMaterial(material);
            if (shader == null)
            {
                Debug.LogWarning("Atlas " + name + " has no shader for " + material);
                return null;
            }

            Material result = new Material(shader);
            result.name = name + " " + material;
            result.mainTexture = texture;
            result.hideFlags = HideFlags.HideAndDontSave;
            m_materials[index] = result;
        }
        return m_materials[index];
    }
}
