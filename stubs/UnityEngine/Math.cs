// Part of the stand-in for the Unity engine: math types (Vector2/3, Quaternion, Matrix4x4, Color, Rect, RectOffset, Bounds, Ray, Mathf, Random).
using System;

namespace UnityEngine
{
  public struct Vector2
  {
    public float x;
    public float y;

    public Vector2(float x, float y) { this.x = x; this.y = y; }

    public static Vector2 zero { get { return new Vector2(0f, 0f); } }
    public static Vector2 one { get { return new Vector2(1f, 1f); } }

    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

    public Vector2 normalized
    {
      get
      {
        float m = magnitude;
        return m > 1E-05f ? this / m : zero;
      }
    }

    public static float Dot(Vector2 a, Vector2 b) { return a.x * b.x + a.y * b.y; }
    public static float Distance(Vector2 a, Vector2 b) { return (a - b).magnitude; }

    public static float Angle(Vector2 from, Vector2 to)
    {
      return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg;
    }

    public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
    {
      t = Mathf.Clamp01(t);
      return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
    }

    public static Vector2 Scale(Vector2 a, Vector2 b) { return new Vector2(a.x * b.x, a.y * b.y); }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
    public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

    public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
    public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }

    /// <summary>
    /// No == or != operator is defined for Vector2 here, so two Vector2 values can only be compared
    /// with Equals, which is exact; Unity's Vector2 also has an == that compares approximately.
    /// </summary>
    public override bool Equals(object other) { return other is Vector2 v && x.Equals(v.x) && y.Equals(v.y); }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1})", x, y); }
  }

  public struct Vector3
  {
    public float x;
    public float y;
    public float z;

    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
    public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
    public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
    public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
    public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }

    public float this[int index]
    {
      get { switch (index) { case 0: return x; case 1: return y; case 2: return z; default: throw new IndexOutOfRangeException("Invalid Vector3 index!"); } }
      set { switch (index) { case 0: x = value; break; case 1: y = value; break; case 2: z = value; break; default: throw new IndexOutOfRangeException("Invalid Vector3 index!"); } }
    }

    public float sqrMagnitude { get { return x * x + y * y + z * z; } }
    public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

    public Vector3 normalized
    {
      get
      {
        float m = magnitude;
        return m > 1E-05f ? this / m : zero;
      }
    }

    public void Normalize() { this = normalized; }

    public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
    {
      t = Mathf.Clamp01(t);
      return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
    }

    public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
    public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
    public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
    public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
    // Unity compares vectors approximately (squared distance below 1e-9).
    public static bool operator ==(Vector3 a, Vector3 b) { return (a - b).sqrMagnitude < 9.99999944E-11f; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    public override bool Equals(object other) { return other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
    public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1})", x, y, z); }
  }

  /// <summary>Rotation as a unit quaternion (x, y, z, w). Euler angles follow Unity: applied z, then x, then y.</summary>
  public struct Quaternion
  {
    public float x;
    public float y;
    public float z;
    public float w;

    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

    public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

    /// <summary>
    /// AngleAxis is internal here, so game code cannot call it; in Unity, Quaternion.AngleAxis is
    /// public.
    /// </summary>
    internal static Quaternion AngleAxis(float angle, Vector3 axis)
    {
      axis = axis.normalized;
      float half = angle * Mathf.Deg2Rad * 0.5f;
      float s = (float)Math.Sin(half);
      return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
    }

    public static Quaternion Euler(float x, float y, float z)
    {
      return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    }

    public static Quaternion Euler(Vector3 euler) { return Euler(euler.x, euler.y, euler.z); }

    public static Quaternion Inverse(Quaternion q)
    {
      float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
      if (n <= 0f) return q;
      return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
    }

    /// <summary>Angles in degrees, each in [0, 360).</summary>
    public Vector3 eulerAngles
    {
      get
      {
        // Rotation matrix R = Ry * Rx * Rz; m12 = -sin(x), m02/m22 give y, m10/m11 give z.
        float xx = x * x, yy = y * y, zz = z * z;
        float m00 = 1f - 2f * (yy + zz);
        float m02 = 2f * (x * z + w * y);
        float m10 = 2f * (x * y + w * z);
        float m11 = 1f - 2f * (xx + zz);
        float m12 = 2f * (y * z - w * x);
        float m20 = 2f * (x * z - w * y);
        float m22 = 1f - 2f * (xx + yy);
        float sx = Mathf.Clamp(-m12, -1f, 1f);
        double ax = Math.Asin(sx), ay, az;
        if (Math.Abs(sx) < 0.99999f)
        {
          ay = Math.Atan2(m02, m22);
          az = Math.Atan2(m10, m11);
        }
        else
        {
          ay = Math.Atan2(-m20, m00);
          az = 0.0;
        }
        return new Vector3(WrapDegrees(ax), WrapDegrees(ay), WrapDegrees(az));
      }
      set { this = Euler(value); }
    }

    static float WrapDegrees(double radians)
    {
      float d = (float)(radians * (180.0 / Math.PI)) % 360f;
      if (d < 0f) d += 360f;
      if (d >= 360f) d -= 360f;
      return d;
    }

    public static Quaternion operator *(Quaternion a, Quaternion b)
    {
      return new Quaternion(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
        a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
        a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
      float x2 = q.x * 2f, y2 = q.y * 2f, z2 = q.z * 2f;
      float xx = q.x * x2, yy = q.y * y2, zz = q.z * z2;
      float xy = q.x * y2, xz = q.x * z2, yz = q.y * z2;
      float wx = q.w * x2, wy = q.w * y2, wz = q.w * z2;
      return new Vector3(
        (1f - (yy + zz)) * v.x + (xy - wz) * v.y + (xz + wy) * v.z,
        (xy + wz) * v.x + (1f - (xx + zz)) * v.y + (yz - wx) * v.z,
        (xz - wy) * v.x + (yz + wx) * v.y + (1f - (xx + yy)) * v.z);
    }

    /// <summary>
    /// Quaternion defines no == or != here; Unity's Quaternion compares approximately, through the
    /// dot product of the two rotations.
    /// </summary>
    public override string ToString() { return string.Format("({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w); }
  }

  /// <summary>4x4 matrix; mRC is row R, column C. Points are column vectors (M * p).</summary>
  public struct Matrix4x4
  {
    public float m00, m10, m20, m30;
    public float m01, m11, m21, m31;
    public float m02, m12, m22, m32;
    public float m03, m13, m23, m33;

    public float this[int row, int column]
    {
      get { return this[row + column * 4]; }
      set { this[row + column * 4] = value; }
    }

    /// <summary>Column-major index, as Unity.</summary>
    public float this[int index]
    {
      get
      {
        switch (index)
        {
          case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
          case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
          case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
          case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
          default: throw new IndexOutOfRangeException("Invalid matrix index!");
        }
      }
      set
      {
        switch (index)
        {
          case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
          case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
          case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
          case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
          default: throw new IndexOutOfRangeException("Invalid matrix index!");
        }
      }
    }

    public static Matrix4x4 identity
    {
      get
      {
        Matrix4x4 m = new Matrix4x4();
        m.m00 = 1f; m.m11 = 1f; m.m22 = 1f; m.m33 = 1f;
        return m;
      }
    }

    /// <summary>Translation * rotation * scale.</summary>
    public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
    {
      Vector3 cx = q * new Vector3(s.x, 0f, 0f);
      Vector3 cy = q * new Vector3(0f, s.y, 0f);
      Vector3 cz = q * new Vector3(0f, 0f, s.z);
      Matrix4x4 m = new Matrix4x4();
      m.m00 = cx.x; m.m10 = cx.y; m.m20 = cx.z;
      m.m01 = cy.x; m.m11 = cy.y; m.m21 = cy.z;
      m.m02 = cz.x; m.m12 = cz.y; m.m22 = cz.z;
      m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
      m.m33 = 1f;
      return m;
    }

    public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
    {
      Matrix4x4 r = new Matrix4x4();
      for (int row = 0; row < 4; row++)
      {
        for (int col = 0; col < 4; col++)
        {
          r[row, col] = a[row, 0] * b[0, col] + a[row, 1] * b[1, col] + a[row, 2] * b[2, col] + a[row, 3] * b[3, col];
        }
      }
      return r;
    }
  }

  public struct Color
  {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) { this.r = r; this.g = g; this.b = b; this.a = 1f; }

    public static Color white { get { return new Color(1f, 1f, 1f, 1f); } }
    public static Color black { get { return new Color(0f, 0f, 0f, 1f); } }
    public static Color clear { get { return new Color(0f, 0f, 0f, 0f); } }
    public static Color yellow { get { return new Color(1f, 0.921568632f, 0.0156862754f, 1f); } }
    public static Color green { get { return new Color(0f, 1f, 0f, 1f); } }
    public static Color red { get { return new Color(1f, 0f, 0f, 1f); } }

    public static Color Lerp(Color a, Color b, float t)
    {
      t = Mathf.Clamp01(t);
      return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public static Color operator *(Color a, float d) { return new Color(a.r * d, a.g * d, a.b * d, a.a * d); }
    // Unity compares colours approximately, as 4-vectors (squared distance below 1e-9).
    public static bool operator ==(Color a, Color b)
    {
      float dr = a.r - b.r, dg = a.g - b.g, db = a.b - b.b, da = a.a - b.a;
      return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
    }
    public static bool operator !=(Color a, Color b) { return !(a == b); }

    public override bool Equals(object other) { return other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a); }
    public override int GetHashCode() { return r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1); }
    public override string ToString() { return string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
  }

  public struct Rect
  {
    float m_x, m_y, m_width, m_height;

    public Rect(float left, float top, float width, float height)
    {
      m_x = left; m_y = top; m_width = width; m_height = height;
    }

    public float x { get { return m_x; } set { m_x = value; } }
    public float y { get { return m_y; } set { m_y = value; } }
    public float width { get { return m_width; } set { m_width = value; } }
    public float height { get { return m_height; } set { m_height = value; } }

    public float xMax { get { return m_x + m_width; } }
    public float yMax { get { return m_y + m_height; } }

    public override string ToString() { return string.Format("(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", x, y, width, height); }
  }

  /// <summary>Only a field type of the game's scripts here (no GUI layout uses it).</summary>
  public class RectOffset { }

  /// <summary>Axis-aligned box.</summary>
  public struct Bounds
  {
    Vector3 m_center;
    Vector3 m_extents;

    public Bounds(Vector3 center, Vector3 size) { m_center = center; m_extents = size * 0.5f; }

    /// <summary>
    /// Bounds has no extents property here, and center, size, min and max are read-only; in Unity,
    /// each of these can be set.
    /// </summary>
    public Vector3 center { get { return m_center; } }
    public Vector3 size { get { return m_extents * 2f; } }
    public Vector3 min { get { return m_center - m_extents; } }
    public Vector3 max { get { return m_center + m_extents; } }

    /// <summary>Engine-internal slab test. Returns the entry distance; false when the ray starts inside the box (as a
    /// Unity raycast, which does not hit a collider it starts in) or misses it. Faces count as hits, so flat boxes work.</summary>
    internal bool IntersectRay(Ray ray, out float distance)
    {
      distance = 0f;
      double tmin = double.NegativeInfinity, tmax = double.PositiveInfinity;
      Vector3 lo = min, hi = max, o = ray.origin, d = ray.direction;
      for (int i = 0; i < 3; i++)
      {
        if (Math.Abs(d[i]) < 1e-12f)
        {
          if (o[i] < lo[i] || o[i] > hi[i]) return false;
          continue;
        }
        double t1 = (lo[i] - o[i]) / (double)d[i];
        double t2 = (hi[i] - o[i]) / (double)d[i];
        if (t1 > t2) { double t = t1; t1 = t2; t2 = t; }
        if (t1 > tmin) tmin = t1;
        if (t2 < tmax) tmax = t2;
        if (tmin > tmax) return false;
      }
      if (tmin < 0.0) return false;
      distance = (float)tmin;
      return true;
    }

    public override string ToString() { return string.Format("Center: {0}, Extents: {1}", m_center, m_extents); }
  }

  public struct Ray
  {
    Vector3 m_origin;
    Vector3 m_direction;

    public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

    public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
    /// <summary>
    /// Ray.direction is read-only here; in Unity it can also be set, and the setter normalizes the
    /// value as the constructor does.
    /// </summary>
    public Vector3 direction { get { return m_direction; } }

    public override string ToString() { return string.Format("Origin: {0}, Dir: {1}", m_origin, m_direction); }
  }

  public static class Mathf
  {
    public const float PI = 3.14159274f;
    public const float Deg2Rad = 0.0174532924f;
    public const float Rad2Deg = 57.29578f;

    public static float Abs(float f) { return Math.Abs(f); }
    public static float Sin(float f) { return (float)Math.Sin(f); }
    public static float Cos(float f) { return (float)Math.Cos(f); }
    public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
    public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
    public static float Min(float a, float b) { return a < b ? a : b; }
    public static int Min(int a, int b) { return a < b ? a : b; }
    public static float Max(float a, float b) { return a > b ? a : b; }
    public static int Max(int a, int b) { return a > b ? a : b; }
    // Unity rounds halves to even (Math.Round).
    public static float Round(float f) { return (float)Math.Round(f); }
    public static int RoundToInt(float f) { return (int)Math.Round(f); }
    public static int FloorToInt(float f) { return (int)Math.Floor(f); }
    public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }

    public static float Clamp(float value, float min, float max) { return value < min ? min : (value > max ? max : value); }
    public static int Clamp(int value, int min, int max) { return value < min ? min : (value > max ? max : value); }
    public static float Clamp01(float value) { return value < 0f ? 0f : (value > 1f ? 1f : value); }

    public static float Lerp(float from, float to, float t) { return from + (to - from) * Clamp01(t); }

    /// <summary>The shortest turn from current to target, in degrees within [-180, 180].</summary>
    public static float DeltaAngle(float current, float target)
    {
      // When target - current is -180 modulo 360, this returns -180. For example, DeltaAngle(180,
      // 0) gives -180 % 360 = -180, and neither branch changes it. Unity wraps the difference with
      // Mathf.Repeat into [0, 360) and returns 180 for that case.
      float delta = (target - current) % 360f;
      if (delta > 180f) delta -= 360f;
      else if (delta < -180f) delta += 360f;
      return delta;
    }

    public static float InverseLerp(float from, float to, float value)
    {
      if (from == to) return 0f;
      return Clamp01((value - from) / (to - from));
    }

    public static float SmoothStep(float from, float to, float t)
    {
      t = Clamp01(t);
      t = -2f * t * t * t + 3f * t * t;
      return to * t + from * (1f - t);
    }
  }

  public static class Random
  {
    internal static System.Random s_random = new System.Random();

    /// <summary>A value in [min, max] (both inclusive).</summary>
    public static float Range(float min, float max)
    {
      return min + (float)(s_random.NextDouble() * (max - min));
    }

    /// <summary>A value in [min, max) (max exclusive); min when max &lt;= min.</summary>
    public static int Range(int min, int max)
    {
      return max <= min ? min : s_random.Next(min, max);
    }

    public static float RandomRange(float min, float max) { return Range(min, max); }
  }
}

namespace UnityStandIn
{
  /// <summary>The host's part of UnityEngine.Random.</summary>
  public static class HostRandom
  {
    /// <summary>Makes UnityEngine.Random repeatable from now on.</summary>
    public static void SetSeed(int seed) { UnityEngine.Random.s_random = new System.Random(seed); }
  }
}
