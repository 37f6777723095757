// Part of the stand-in for the Unity engine: colliders, Physics.Raycast, RaycastHit, LayerMask.
using System.Collections.Generic;

namespace UnityEngine
{
  /// <summary>
  /// Base of the colliders. Only ray tests exist here (no rigid bodies, no contact messages: the game uses none).
  /// World shapes use transform.position, the transformed center and lossyScale; the object's rotation is ignored
  /// (the game's colliders are flat sprites and boxes facing the camera).
  /// </summary>
  public class Collider : Component
  {
    public bool enabled { get; set; } = true;

    /// <summary>The world-space axis-aligned box around the collider.</summary>
    internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

    /// <summary>Distance along the ray to the shape's surface; false when missed or when the ray starts inside.</summary>
    internal virtual bool RayTest(Ray ray, out float distance)
    {
      return WorldBounds().IntersectRay(ray, out distance);
    }

    internal static Vector3 Abs(Vector3 v) { return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z)); }

    /// <summary>A local box (center, size) as a world box: center through the transform, size by lossyScale.</summary>
    internal Bounds LocalToWorld(Vector3 center, Vector3 size)
    {
      return new Bounds(transform.TransformPoint(center), Vector3.Scale(Abs(transform.lossyScale), size));
    }
  }

  public class BoxCollider : Collider
  {
    public Vector3 center { get; set; } = Vector3.zero;
    public Vector3 size { get; set; } = Vector3.one;

    internal override Bounds WorldBounds() { return LocalToWorld(center, size); }
  }

  public class SphereCollider : Collider
  {
    public Vector3 center { get; set; } = Vector3.zero;
    public float radius { get; set; } = 0.5f;

    float WorldRadius()
    {
      Vector3 s = Abs(transform.lossyScale);
      return radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
    }

    internal override Bounds WorldBounds()
    {
      float r = WorldRadius();
      return new Bounds(transform.TransformPoint(center), new Vector3(2f * r, 2f * r, 2f * r));
    }

    internal override bool RayTest(Ray ray, out float distance)
    {
      distance = 0f;
      Vector3 c = transform.TransformPoint(center);
      float r = WorldRadius();
      Vector3 oc = ray.origin - c;
      float b = Vector3.Dot(oc, ray.direction);
      float q = oc.sqrMagnitude - r * r;
      if (q <= 0f) return false; // the ray starts inside
      float disc = b * b - q;
      if (disc < 0f) return false;
      float t = -b - Mathf.Sqrt(disc);
      if (t < 0f) return false;
      distance = t;
      return true;
    }
  }

  /// <summary>Tested by the bounds of its mesh (no per-triangle test); without a mesh it is never hit.</summary>
  public class MeshCollider : Collider
  {
    public Mesh sharedMesh { get; set; }

    internal override Bounds WorldBounds()
    {
      if (sharedMesh == null) return new Bounds(transform.position, Vector3.zero);
      Bounds local = sharedMesh.bounds;
      return LocalToWorld(local.center, local.size);
    }

    internal override bool RayTest(Ray ray, out float distance)
    {
      distance = 0f;
      return sharedMesh != null && base.RayTest(ray, out distance);
    }
  }

  public struct RaycastHit
  {
    public Collider collider { get; internal set; }
  }

  public static class Physics
  {
    /// <summary>
    /// The nearest hit among the enabled colliders on active objects whose layer is in layerMask, within distance.
    /// A collider the ray starts inside is not hit (as in Unity). Equal distances keep the first collider found.
    /// </summary>
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
    {
      hitInfo = new RaycastHit();
      bool found = false;
      float best = distance;
      foreach (Object o in Object.FindObjectsOfType(typeof(Collider)))
      {
        Collider c = (Collider)o;
        if (!c.enabled || !c.gameObject.ActiveInHierarchy) continue;
        if ((layerMask & (1 << (c.gameObject.layer & 31))) == 0) continue;
        float d;
        if (!c.RayTest(ray, out d) || d > best || (found && d == best)) continue;
        found = true;
        best = d;
        hitInfo.collider = c;
      }
      return found;
    }
  }

  public struct LayerMask
  {
    internal static readonly Dictionary<string, int> s_names = new Dictionary<string, int>
    {
      { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
    };

    /// <summary>The layer of a built-in or host-registered name; -1 for an unknown name.</summary>
    public static int NameToLayer(string layerName)
    {
      int layer;
      return layerName != null && s_names.TryGetValue(layerName, out layer) ? layer : -1;
    }
  }
}

namespace UnityStandIn
{
  /// <summary>The host's part of the physics layers: the names of the user layers (Unity's project tag settings).</summary>
  public static class HostPhysics
  {
    /// <summary>Names a layer (8..31 for user layers), as the project's layer settings would; it stays for the process.</summary>
    public static void SetLayerName(int layer, string name)
    {
      UnityEngine.LayerMask.s_names[name] = layer;
    }
  }
}
