// Stand-in for UnityEngine, which can't be had here: only the members the plugin calls, written
// from those calls.
using System;

namespace UnityEngine
{
  /// <summary>
  /// A 2D vector.
  /// </summary>
  public struct Vector2
  {
    public float x;
    public float y;

    public Vector2(float x, float y)
    {
      this.x = x;
      this.y = y;
    }

    /// <summary>
    /// This vector scaled to length 1, or (0, 0) for a zero vector.
    /// </summary>
    public Vector2 normalized
    {
      get
      {
        float length = (float)Math.Sqrt(x * x + y * y);
        return length == 0f ? new Vector2(0f, 0f) : new Vector2(x / length, y / length);
      }
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);

    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);

    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

    /// <summary>
    /// Interpolates from a to b, with t clamped to 0..1.
    /// </summary>
    public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => new Vector2(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t));
  }

  /// <summary>
  /// An RGBA colour with channels from 0 to 1.
  /// </summary>
  public struct Color
  {
    public float r;
    public float g;
    public float b;
    public float a;

    public Color(float r, float g, float b)
    {
      this.r = r;
      this.g = g;
      this.b = b;
      a = 1f;
    }

    public static Color white => new Color(1f, 1f, 1f);

    public static Color gray => new Color(0.5f, 0.5f, 0.5f);

    /// <summary>
    /// Interpolates each channel from a to b, with t clamped to 0..1.
    /// </summary>
    public static Color Lerp(Color a, Color b, float t)
    {
      return new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t)) { a = Mathf.Lerp(a.a, b.a, t) };
    }
  }

  /// <summary>
  /// Float maths.
  /// </summary>
  public static class Mathf
  {
    public static float Abs(float f) => Math.Abs(f);

    /// <summary>
    /// 1 for zero or more, -1 below zero.
    /// </summary>
    public static float Sign(float f) => f >= 0f ? 1f : -1f;

    public static float Pow(float f, float p) => (float)Math.Pow(f, p);

    public static int FloorToInt(float f) => (int)Math.Floor(f);

    /// <summary>
    /// Interpolates from a to b, with t clamped to 0..1.
    /// </summary>
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

    /// <summary>
    /// Where value lies between a and b, clamped to 0..1; 0 when a equals b.
    /// </summary>
    public static float InverseLerp(float a, float b, float value) => a == b ? 0f : Clamp01((value - a) / (b - a));

    static float Clamp01(float t) => t < 0f ? 0f : t > 1f ? 1f : t;
  }
}
