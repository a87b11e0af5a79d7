// Stand-in for the engine's maths and value types: Quaternion, Mathf, Color, Bounds, Rect, Ray, Random (seedable).
using System;
using System.Linq;
namespace UnityEngine;

[Serializable]
public struct Quaternion : IEquatable<Quaternion>
{
    public float x, y, z, w;
    public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
    public static Quaternion identity => new(0, 0, 0, 1);
    public static Quaternion operator *(Quaternion a, Quaternion b) => new(
        a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y, a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
        a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x, a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        Vector3 u = new(q.x, q.y, q.z), t = 2f * Vector3.Cross(u, v);
        return v + q.w * t + Vector3.Cross(u, t);
    }
    public static bool operator ==(Quaternion a, Quaternion b) => Dot(a, b) > 0.999999f;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);
    public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
    public Quaternion normalized { get { float m = MathF.Sqrt(Dot(this, this)); return m < 1e-6f ? identity : new(x / m, y / m, z / m, w / m); } }
    public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return n < 1e-12f ? identity : new(-q.x / n, -q.y / n, -q.z / n, q.w / n); }
    public static Quaternion AngleAxis(float angle, Vector3 axis)
    {
        axis = axis.normalized;
        float h = angle * Mathf.Deg2Rad * 0.5f, s = MathF.Sin(h);
        return new(axis.x * s, axis.y * s, axis.z * s, MathF.Cos(h));
    }
    // The engine's order: z, then x, then y.
    public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
    public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);
    public Vector3 eulerAngles
    {
        get
        {
            float sx = Mathf.Clamp(2f * (w * x - y * z), -1f, 1f), ey = 2f * MathF.Atan2(y, w), ez = 0f;
            if (Math.Abs(sx) < 0.99999f) { ey = MathF.Atan2(2f * (w * y + x * z), 1f - 2f * (x * x + y * y)); ez = MathF.Atan2(2f * (w * z + x * y), 1f - 2f * (x * x + z * z)); }
            return new(Wrap(MathF.Asin(sx) * Mathf.Rad2Deg), Wrap(ey * Mathf.Rad2Deg), Wrap(ez * Mathf.Rad2Deg));
        }
        set => this = Euler(value);
    }
    static float Wrap(float a) => Mathf.Repeat(a, 360f) % 360f;
    public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
    public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
    {
        Vector3 f = forward.normalized, r = Vector3.Cross(upwards, f);
        // A zero forward vector returns identity silently, where the engine also logs that the
        // look rotation viewing vector is zero.
        if (f.sqrMagnitude < 1e-10f) return identity;
        if (r.sqrMagnitude < 1e-10f) r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? Vector3.up : Vector3.forward, f);
        r = r.normalized;
        Vector3 u = Vector3.Cross(f, r);
        float t = r.x + u.y + f.z, s;
        if (t > 0f) { s = MathF.Sqrt(t + 1f) * 2f; return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s).normalized; }
        if (r.x > u.y && r.x > f.z) { s = MathF.Sqrt(1f + r.x - u.y - f.z) * 2f; return new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s).normalized; }
        if (u.y > f.z) { s = MathF.Sqrt(1f + u.y - r.x - f.z) * 2f; return new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s).normalized; }
        s = MathF.Sqrt(1f + f.z - r.x - u.y) * 2f;
        return new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s).normalized;
    }
    public static float Angle(Quaternion a, Quaternion b) { float d = Math.Min(Math.Abs(Dot(a.normalized, b.normalized)), 1f); return d > 0.999999f ? 0f : MathF.Acos(d) * 2f * Mathf.Rad2Deg; }
    public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        float d = Dot(a, b);
        if (d < 0f) { b = new(-b.x, -b.y, -b.z, -b.w); d = -d; }
        if (d > 0.9995f) return Lerp(a, b, t);
        float th = MathF.Acos(d), s = MathF.Sin(th), wa = MathF.Sin((1f - t) * th) / s, wb = MathF.Sin(t * th) / s;
        return new Quaternion(a.x * wa + b.x * wb, a.y * wa + b.y * wb, a.z * wa + b.z * wb, a.w * wa + b.w * wb).normalized;
    }
    public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
    {
        t = Mathf.Clamp01(t);
        if (Dot(a, b) < 0f) b = new(-b.x, -b.y, -b.z, -b.w);
        return new Quaternion(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t, a.w + (b.w - a.w) * t).normalized;
    }
    /// <summary>
    /// Slerp clamps its t to 0..1, so a negative maxDegreesDelta leaves from unchanged instead of
    /// turning away from to, as the engine's RotateTowards does until it faces the opposite way.
    /// </summary>
    public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta) { float a = Angle(from, to); return a == 0f ? to : Slerp(from, to, maxDegreesDelta / a); }
    public bool Equals(Quaternion o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z) && w.Equals(o.w);
    public override bool Equals(object o) => o is Quaternion q && Equals(q);
    public override int GetHashCode() => HashCode.Combine(x, y, z, w);
    public override string ToString() => $"({x:F1}, {y:F1}, {z:F1}, {w:F1})";
}

public static class Mathf
{
    public const float PI = MathF.PI, Infinity = float.PositiveInfinity, Deg2Rad = PI / 180f, Rad2Deg = 180f / PI, Epsilon = float.Epsilon;
    public static float Abs(float f) => Math.Abs(f);
    public static int Abs(int v) => Math.Abs(v);
    public static float Min(float a, float b) => a < b ? a : b;
    public static float Min(params float[] v) => v.Length > 0 ? v.Min() : 0f;
    public static int Min(int a, int b) => a < b ? a : b;
    public static int Min(params int[] v) => v.Length > 0 ? v.Min() : 0;
    public static float Max(float a, float b) => a > b ? a : b;
    public static float Max(params float[] v) => v.Length > 0 ? v.Max() : 0f;
    public static int Max(int a, int b) => a > b ? a : b;
    public static int Max(params int[] v) => v.Length > 0 ? v.Max() : 0;
    public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
    public static int Clamp(int v, int min, int max) => v < min ? min : v > max ? max : v;
    public static float Clamp01(float v) => Clamp(v, 0f, 1f);
    public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    public static float InverseLerp(float a, float b, float v) => a != b ? Clamp01((v - a) / (b - a)) : 0f;
    public static float MoveTowards(float c, float target, float maxDelta) => Math.Abs(target - c) <= maxDelta ? target : c + Math.Sign(target - c) * maxDelta;
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Pow(float f, float p) => MathF.Pow(f, p);
    public static float Sin(float f) => MathF.Sin(f);
    public static float Cos(float f) => MathF.Cos(f);
    public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    public static float Sign(float f) => f >= 0f ? 1f : -1f;
    public static float Round(float f) => MathF.Round(f);
    public static int RoundToInt(float f) => (int)Math.Round(f);
    public static float Floor(float f) => MathF.Floor(f);
    public static int FloorToInt(float f) => (int)Math.Floor(f);
    public static float Ceil(float f) => MathF.Ceiling(f);
    public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    public static bool Approximately(float a, float b) => Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), float.Epsilon * 8f);
    public static float Repeat(float t, float length) => Clamp(t - MathF.Floor(t / length) * length, 0f, length);
    public static float PingPong(float t, float length) => length - Math.Abs(Repeat(t, length * 2f) - length);
}

[Serializable]
public struct Color : IEquatable<Color>
{
    public float r, g, b, a;
    public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    public Color(float r, float g, float b) : this(r, g, b, 1f) { }
    public static Color white => new(1, 1, 1);
    public static Color black => new(0, 0, 0);
    public static Color red => new(1, 0, 0);
    public static Color green => new(0, 1, 0);
    public static Color blue => new(0, 0, 1);
    public static Color yellow => new(1, 0.92156863f, 0.015686275f);
    public static Color gray => new(0.5f, 0.5f, 0.5f);
    public static Color grey => gray;
    public static Color clear => new(0, 0, 0, 0);
    public static Color Lerp(Color x, Color y, float t) => x + (y - x) * Mathf.Clamp01(t);
    public static Color operator *(Color x, Color y) => new(x.r * y.r, x.g * y.g, x.b * y.b, x.a * y.a);
    public static Color operator *(Color x, float d) => new(x.r * d, x.g * d, x.b * d, x.a * d);
    public static Color operator +(Color x, Color y) => new(x.r + y.r, x.g + y.g, x.b + y.b, x.a + y.a);
    public static Color operator -(Color x, Color y) => new(x.r - y.r, x.g - y.g, x.b - y.b, x.a - y.a);
    public static bool operator ==(Color x, Color y) => (Vector4)x == (Vector4)y;
    public static bool operator !=(Color x, Color y) => !(x == y);
    public static implicit operator Vector4(Color c) => new(c.r, c.g, c.b, c.a);
    public static implicit operator Color(Vector4 v) => new(v.x, v.y, v.z, v.w);
    public bool Equals(Color o) => r.Equals(o.r) && g.Equals(o.g) && b.Equals(o.b) && a.Equals(o.a);
    public override bool Equals(object o) => o is Color c && Equals(c);
    public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
}

[Serializable]
public struct Bounds
{
    public Vector3 center, extents;
    public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
    public Vector3 size { get => extents * 2f; set => extents = value * 0.5f; }
    public Vector3 min { get => center - extents; set => SetMinMax(value, max); }
    public Vector3 max { get => center + extents; set => SetMinMax(min, value); }
    public void SetMinMax(Vector3 min, Vector3 max) { extents = (max - min) * 0.5f; center = min + extents; }
    public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));
    public void Encapsulate(Bounds b) { Encapsulate(b.min); Encapsulate(b.max); }
    public bool Contains(Vector3 p) => ClosestPoint(p) == p;
    public Vector3 ClosestPoint(Vector3 p) => Vector3.Min(Vector3.Max(p, min), max);
    public bool IntersectRay(Ray ray) => IntersectRay(ray, out _);
    // Slab test; a ray starting inside hits at distance 0.
    public bool IntersectRay(Ray ray, out float distance)
    {
        float tMin = 0f, tMax = float.PositiveInfinity;
        Vector3 lo = min, hi = max;
        distance = 0f;
        for (int i = 0; i < 3; i++)
        {
            float o = ray.origin[i], d = ray.direction[i];
            if (Math.Abs(d) < 1e-9f) { if (o < lo[i] || o > hi[i]) return false; continue; }
            float t1 = (lo[i] - o) / d, t2 = (hi[i] - o) / d;
            tMin = Math.Max(tMin, Math.Min(t1, t2)); tMax = Math.Min(tMax, Math.Max(t1, t2));
            if (tMin > tMax) return false;
        }
        distance = tMin;
        return true;
    }
    public override string ToString() => "Center: " + center + ", Extents: " + extents;
}

[Serializable]
public struct Rect
{
    public float x, y, width, height;
    public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    public Rect(Vector2 position, Vector2 size) : this(position.x, position.y, size.x, size.y) { }
    public Vector2 position { get => new(x, y); set { x = value.x; y = value.y; } }
    public Vector2 size { get => new(width, height); set { width = value.x; height = value.y; } }
    public Vector2 center => new(x + width / 2f, y + height / 2f);
    public Vector2 min => new(xMin, yMin);
    public Vector2 max => new(xMax, yMax);
    public float xMin => Math.Min(x, x + width);
    public float xMax => Math.Max(x, x + width);
    public float yMin => Math.Min(y, y + height);
    public float yMax => Math.Max(y, y + height);
    public bool Contains(Vector2 p) => p.x >= xMin && p.x < xMax && p.y >= yMin && p.y < yMax;
    public override string ToString() => $"(x:{x:F2}, y:{y:F2}, width:{width:F2}, height:{height:F2})";
}

public struct Ray
{
    Vector3 dir;
    public Vector3 origin;
    public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; dir = direction.normalized; }
    public Vector3 direction { get => dir; set => dir = value.normalized; }
    public Vector3 GetPoint(float distance) => origin + dir * distance;
    public override string ToString() => "Origin: " + origin + ", Dir: " + dir;
}

public static class Random
{
    static System.Random rng = new();
    /// <summary>
    /// This uses System.Random, so a seed gives a different sequence from the engine's generator
    /// with the same seed, and runs that depend on exact engine values will not match.
    /// </summary>
    public static void InitState(int seed) => rng = new System.Random(seed);
    /// <summary>
    /// NextDouble never returns 1, so this value lies in [0, 1), while the engine's Random.value
    /// includes 1.0.
    /// </summary>
    public static float value => (float)rng.NextDouble();
    public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    /// <summary>
    /// Built on value, this never returns max, while the engine's float Range includes both ends;
    /// for min equal to max it returns min, as the engine does.
    /// </summary>
    public static float Range(float min, float max) => min + (max - min) * value;
    public static Vector3 insideUnitSphere { get { Vector3 v; do v = new(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
    public static Vector2 insideUnitCircle { get { Vector2 v; do v = new(Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1f); return v; } }
}
