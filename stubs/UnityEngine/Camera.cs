// Part of the stand-in for the Unity engine: Camera (orthographic screen/world mapping; nothing is rendered).
namespace UnityEngine
{
  /// <summary>
  /// An orthographic camera filling the whole screen. It sees orthographicSize world units up and down from its
  /// position and orthographicSize * aspect left and right; screen (0,0) is the bottom left pixel corner,
  /// (Screen.width, Screen.height) the top right. The camera's rotation is applied (forward is +z unrotated).
  /// Screen and viewport points carry in z the distance in front of the camera.
  /// </summary>
  public class Camera : Behaviour
  {
    float m_aspect = -1f;

    /// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
    public static Camera main
    {
      get
      {
        foreach (Object o in Object.FindObjectsOfType(typeof(Camera)))
        {
          Camera c = (Camera)o;
          if (c.enabled && c.gameObject.ActiveInHierarchy && c.gameObject.tag == "MainCamera") return c;
        }
        return null;
      }
    }

    public int cullingMask { get; set; } = -1;
    public float orthographicSize { get; set; } = 5f;
    public float nearClipPlane { get; set; } = 0.3f;
    public float farClipPlane { get; set; } = 1000f;

    /// <summary>Old name of farClipPlane.</summary>
    public float far { get { return farClipPlane; } set { farClipPlane = value; } }

    /// <summary>Width / height of the view: the screen's unless set.</summary>
    public float aspect
    {
      get { return m_aspect > 0f ? m_aspect : (float)Screen.width / Screen.height; }
      set { m_aspect = value; }
    }

    // Mapping --------------------------------------------------------------------------

    /// <summary>Viewport (0..1, 0..1, distance) to world.</summary>
    public Vector3 ViewportToWorldPoint(Vector3 position)
    {
      float halfHeight = orthographicSize;
      float halfWidth = orthographicSize * aspect;
      Vector3 local = new Vector3((position.x * 2f - 1f) * halfWidth, (position.y * 2f - 1f) * halfHeight, position.z);
      return transform.position + transform.rotation * local;
    }

    Vector3 WorldToViewportPoint(Vector3 position)
    {
      Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
      float halfHeight = orthographicSize;
      float halfWidth = orthographicSize * aspect;
      return new Vector3(local.x / halfWidth * 0.5f + 0.5f, local.y / halfHeight * 0.5f + 0.5f, local.z);
    }

    public Vector3 ScreenToWorldPoint(Vector3 position)
    {
      return ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
    }

    public Vector3 WorldToScreenPoint(Vector3 position)
    {
      Vector3 v = WorldToViewportPoint(position);
      return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
    }

    /// <summary>A ray from the screen point on the near plane, along the camera's forward.</summary>
    public Ray ScreenPointToRay(Vector3 position)
    {
      Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
      return new Ray(origin, transform.rotation * Vector3.forward);
    }
  }
}
