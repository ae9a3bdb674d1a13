// Stand-in for the Unity engine: the vectors, colours and number helpers that the scripts use.
namespace UnityEngine {
  public struct Vector2 {
    public float x, y;

    public static Vector2 zero => new Vector2(0f, 0f);

    public Vector2(float x, float y) {
      this.x = x;
      this.y = y;
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
    public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);

    public override string ToString() => $"({x:0.00}, {y:0.00})";
  }

  public struct Vector3 {
    public float x, y, z;

    public static Vector3 forward => new Vector3(0f, 0f, 1f);
    public static Vector3 down => new Vector3(0f, -1f, 0f);

    public Vector3(float x, float y, float z) {
      this.x = x;
      this.y = y;
      this.z = z;
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
    public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
  }

  public struct Vector4 {
    public float x, y, z, w;

    public Vector4(float x, float y, float z, float w) {
      this.x = x;
      this.y = y;
      this.z = z;
      this.w = w;
    }

    /// <summary>
    /// t is clamped to 0..1.
    /// </summary>
    public static Vector4 Lerp(Vector4 a, Vector4 b, float t) {
      t = Mathf.Clamp(t, 0f, 1f);
      return new Vector4(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t);
    }

    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00}, {w:0.00})";
  }

  /// <summary>
  /// Rotations are handed on as they are; nothing turns here.
  /// </summary>
  public struct Quaternion {
  }

  public struct Color {
    public float r, g, b, a;

    public static Color black => new Color(0f, 0f, 0f);
    public static Color white => new Color(1f, 1f, 1f);

    public Color(float r, float g, float b, float a = 1f) {
      this.r = r;
      this.g = g;
      this.b = b;
      this.a = a;
    }

    /// <summary>
    /// t is clamped to 0..1.
    /// </summary>
    public static Color Lerp(Color a, Color b, float t) {
      t = Mathf.Clamp(t, 0f, 1f);
      return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
    }

    public override string ToString() => $"RGBA({r:0.00}, {g:0.00}, {b:0.00}, {a:0.00})";
  }

  public static class Mathf {
    public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
  }

  public static class Random {
    static System.Random generator = new System.Random();

    public static int seed {
      set { generator = new System.Random(value); }
    }

    /// <summary>
    /// The upper bound is excluded.
    /// </summary>
    public static int Range(int min, int max) => generator.Next(min, max);

    /// <summary>
    /// Because NextDouble stays below 1, this never returns max, unlike Unity, whose float Range
    /// can return max.
    /// </summary>
    public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
  }
}
