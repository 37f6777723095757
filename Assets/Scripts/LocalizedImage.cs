/*
 * On Awake it tries Resources/Localization/<name><language> and then the bare name, and puts the
 * first texture found on this renderer with clamped wrapping.
 */
using UnityEngine;

[AddComponentMenu("Scripts/LocalizedImage")]
public class LocalizedImage : MonoBehaviour
{
  [SerializeField]
  protected string m_imageName = "Example";

  protected void Awake()
  {
    string[] choices =
    {
      m_imageName + LocalText.CurrentLanguage,
      m_imageName,
    };

    for (int index = 0; index < choices.Length; ++index)
    {
      string path = "Localization/" + choices[index];
      Debug.Log("Try Load Texture " + path);
      Texture2D texture = Resources.Load(path) as Texture2D;

      // With the name Example and the language French, ExampleFrench is tried before Example; if
      // neither loads, the material is left unchanged.
      if (null != texture)
      {
        texture.wrapMode = TextureWrapMode.Clamp;
        renderer.material.mainTexture = texture;
        break;
      }
    }
  }
}
