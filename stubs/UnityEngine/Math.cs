// Stand-in for the Unity engine's maths types: only the operations the project uses.
using System;

namespace UnityEngine {
  public struct Vector2 {
    public float x, y;
    public Vector2(float x, float y) { this.x = x; this.y = y; }
    public static Vector2 zero => new Vector2(0, 0);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    /// <summary>
    /// Trims trailing zeros, so (1, 0.5) prints as (1, 0.5); Unity prints every component with a
    /// fixed number of decimals.
    /// </summary>
    public override string ToString() => $"({x:0.##}, {y:0.##})";
  }

  public struct Vector3 {
    public float x, y, z;
    public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    public Vector3(float x, float y) : this(x, y, 0) {}
    public static Vector3 zero => new Vector3(0, 0, 0);
    public static Vector3 one => new Vector3(1, 1, 1);
    public static Vector3 up => new Vector3(0, 1, 0);
    public static Vector3 forward => new Vector3(0, 0, 1);
    public static Vector3 right => new Vector3(1, 0, 0);
    public float magnitude => (float) Math.Sqrt(x * x + y * y + z * z);
    public Vector3 normalized => magnitude > 1e-6f ? this / magnitude : zero;
    public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
    public static Vector3 Cross(Vector3 a, Vector3 b) =>
      new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
    public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
    public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    public static Vector3 operator *(float d, Vector3 a) => a * d;
    public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    public override string ToString() => $"({x:0.##}, {y:0.##}, {z:0.##})";
  }

  public struct Quaternion {
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new Quaternion(0, 0, 0, 1);

    public static Quaternion AngleAxis(float angle, Vector3 axis) {
      var half = angle * Mathf.Deg2Rad / 2;
      var n = axis.normalized * (float) Math.Sin(half);
      return new Quaternion(n.x, n.y, n.z, (float) Math.Cos(half));
    }

    /// <summary>As the engine does: around z, then x, then y.</summary>
    public static Quaternion Euler(float x, float y, float z) =>
      AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

    /// <summary>Turns forward (z) to the direction, keeping the world's up as up.</summary>
    public static Quaternion LookRotation(Vector3 forward) {
      var f = forward.normalized;
      if (f.magnitude < 1e-6f) return identity;
      var yaw = (float) Math.Atan2(f.x, f.z) * Mathf.Rad2Deg;
      var pitch = -(float) Math.Asin(Mathf.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg;
      return Euler(pitch, yaw, 0);
    }

    public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
      a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
      a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
      a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
      a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

    public static Vector3 operator *(Quaternion q, Vector3 v) {
      var u = new Vector3(q.x, q.y, q.z);
      var t = 2 * Vector3.Cross(u, v);
      return v + q.w * t + Vector3.Cross(u, t);
    }

    public override string ToString() => $"({x:0.###}, {y:0.###}, {z:0.###}, {w:0.###})";
  }

  public struct Color {
    public float r, g, b, a;
    public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public static Color white => new Color(1, 1, 1);
    /// <summary>
    /// Each channel is multiplied by 255 and truncated with no clamping, so 0.999 gives 254. Unity
    /// clamps each channel to 0–1 and rounds, which gives 255.
    /// </summary>
    public static implicit operator Color32(Color c) =>
      new Color32((byte) (c.r * 255), (byte) (c.g * 255), (byte) (c.b * 255), (byte) (c.a * 255));
    public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
  }

  public struct Color32 {
    public byte r, g, b, a;
    public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    /// <summary>
    /// Gives #RRGGBB hex and leaves out alpha, unlike Unity's Color32, which prints RGBA(r, g, b,
    /// a).
    /// </summary>
    public override string ToString() => $"#{r:X2}{g:X2}{b:X2}";
  }

  public static class Mathf {
    public const float Deg2Rad = (float) (Math.PI / 180), Rad2Deg = (float) (180 / Math.PI);
    public static int FloorToInt(float f) => (int) Math.Floor(f);
    public static int RoundToInt(float f) => (int) Math.Round(f, MidpointRounding.ToEven);
    public static float Max(float a, float b) => Math.Max(a, b);
    public static float Min(float a, float b) => Math.Min(a, b);
    public static float Abs(float f) => Math.Abs(f);
    public static int Abs(int i) => Math.Abs(i);
    public static float Pow(float f, float p) => (float) Math.Pow(f, p);
    public static float Sqrt(float f) => (float) Math.Sqrt(f);
    public static float Clamp(float f, float min, float max) => f < min ? min : f > max ? max : f;
    public static float Clamp01(float f) => Clamp(f, 0, 1);
  }

  /// <summary>Named by the project's imports; none of its members is called.</summary>
  public static class Random {}
}
