/*
 * Publishes this object's camera as Current while enabled. On Awake it shifts the camera half a
 * unit under Direct3D, then sets the aspect for a stretched screen and afterwards for a
 * non-letterboxed one, so when both apply the latter wins.
 */
using UnityEngine;

[AddComponentMenu("Node/NodeCamera")]
public class NodeCamera : MonoBehaviour
{
  public static Camera Current { get; private set; }

  protected void Awake()
  {
    Current = camera;

    if (SystemInfox.IsD3D)
    {
      transform.Translate(new Vector3(0.5f, -0.5f, 0f));
    }

    if (GALDEVEXStretchScreen.MustStretchScreen())
    {
      Current.aspect = GALDEVEXStretchScreen.GetAspect();
    }

    if (!Screenx.ScreenLetterboxed)
    {
      Current.aspect = Screenx.NormalAspect;
    }
  }

  protected void OnDisable()
  {
    Current = null;
  }
}
