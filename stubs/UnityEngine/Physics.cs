// Stand-in for the engine's physics queries and camera: colliders give world bounds from their transform, and
// Physics.Raycast tests rays against the bounds of the active, enabled colliders on the masked layers. Camera is a
// plain perspective (or orthographic) camera over Screen.width/height, screen origin at the bottom left. LayerMask.
using System;
using System.Collections.Generic;
using System.Linq;
namespace UnityEngine;

public abstract class Collider : Component
{
    public bool enabled = true, isTrigger;
    public Vector3 center;
    protected abstract Vector3 LocalSize { get; }
    public Bounds bounds
    {
        get
        {
            // Sphere and capsule are treated as boxes here: the bounds enclose the turned corners
            // of their local extent, and rays test only these bounds, so a ray passing near the
            // corner of a sphere or of a rotated box hits here but misses in the engine.
            var b = new Bounds(transform.TransformPoint(center), Vector3.zero);
            for (int i = 0; i < 8; i++) b.Encapsulate(transform.TransformPoint(center + Vector3.Scale(LocalSize * 0.5f, new Vector3((i & 1) * 2 - 1, (i & 2) - 1, (i & 4) / 2 - 1))));
            return b;
        }
    }
    public Vector3 ClosestPoint(Vector3 p) => bounds.ClosestPoint(p);
    // A ray that starts inside the bounds doesn't hit them, as in the engine.
    public bool Raycast(Ray ray, out RaycastHit hit, float maxDistance)
    {
        hit = default;
        Bounds b = bounds;
        if (!b.IntersectRay(ray, out float d) || d > maxDistance || (d == 0f && b.Contains(ray.origin))) return false;
        Vector3 p = ray.GetPoint(d), n = Vector3.zero;
        for (int i = 0; i < 3 && n == Vector3.zero; i++) n[i] = Math.Abs(p[i] - b.min[i]) < 1e-4f ? -1f : Math.Abs(p[i] - b.max[i]) < 1e-4f ? 1f : 0f;
        hit = new RaycastHit { point = p, normal = n, distance = d, collider = this };
        return true;
    }
}
public class BoxCollider : Collider
{
    public Vector3 size = Vector3.one;
    protected override Vector3 LocalSize => size;
}
public class SphereCollider : Collider
{
    public float radius = 0.5f;
    protected override Vector3 LocalSize => Vector3.one * radius * 2f;
}
public class CapsuleCollider : Collider
{
    public float radius = 0.5f, height = 2f;
    public int direction = 1;
    protected override Vector3 LocalSize { get { Vector3 s = Vector3.one * radius * 2f; s[direction] = Math.Max(height, radius * 2f); return s; } }
}

public struct RaycastHit
{
    public Vector3 point, normal;
    public float distance;
    public Collider collider { get; internal set; }
    /// <summary>
    /// This is always the collider's transform, while the engine gives the transform of the
    /// attached Rigidbody when there is one.
    /// </summary>
    public Transform transform => collider?.transform;
}

public static class Physics
{
    public const int IgnoreRaycastLayer = 4, DefaultRaycastLayers = -5, AllLayers = -1;
    public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
        var hits = new List<RaycastHit>();
        foreach (var go in Engine.objects.Where(g => !g.prefab && g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).ToArray())
            foreach (var c in go.GetComponents<Collider>())
                if (c.enabled && c.Raycast(ray, out RaycastHit h, maxDistance)) hits.Add(h);
        // Hits are sorted nearest first here, while the engine's RaycastAll gives them in no
        // guaranteed order.
        return hits.OrderBy(h => h.distance).ToArray();
    }
    public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
    {
        RaycastHit[] hits = RaycastAll(ray, maxDistance, layerMask);
        hitInfo = hits.FirstOrDefault();
        return hits.Length > 0;
    }
    public static bool Raycast(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(ray, out _, maxDistance, layerMask);
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers) => Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
}

public class Camera : Behaviour
{
    public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
    public bool orthographic;
    /// <summary>The enabled camera tagged "MainCamera".</summary>
    public static Camera main => GameObject.FindGameObjectsWithTag("MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.isActiveAndEnabled);
    public float aspect => (float)Screen.width / Screen.height;
    float HalfHeight => orthographic ? orthographicSize : MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

    public Ray ScreenPointToRay(Vector3 p)
    {
        Vector3 v = new((p.x / Screen.width * 2f - 1f) * HalfHeight * aspect, (p.y / Screen.height * 2f - 1f) * HalfHeight, 1f);
        Quaternion r = transform.rotation;
        if (orthographic) return new Ray(transform.position + r * new Vector3(v.x, v.y, nearClipPlane), r * Vector3.forward);
        return new Ray(transform.position + r * v * nearClipPlane, r * v);
    }
    public Vector3 ScreenToWorldPoint(Vector3 p)
    {
        float s = orthographic ? 1f : p.z;
        return transform.position + transform.rotation * new Vector3((p.x / Screen.width * 2f - 1f) * HalfHeight * aspect * s, (p.y / Screen.height * 2f - 1f) * HalfHeight * s, p.z);
    }
    public Vector3 WorldToViewportPoint(Vector3 p)
    {
        Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
        float d = orthographic || Math.Abs(l.z) < 1e-6f ? 1f : l.z;
        return new Vector3((l.x / d / (HalfHeight * aspect) + 1f) * 0.5f, (l.y / d / HalfHeight + 1f) * 0.5f, l.z);
    }
    public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new(v.x * Screen.width, v.y * Screen.height, v.z); }
}

[Serializable]
public struct LayerMask
{
    // The engine's built-in layers; any other name gets the next free user layer (8 and up).
    static readonly List<string> names = new() { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null };
    int m_Mask;
    public int value { get => m_Mask; set => m_Mask = value; }
    public static implicit operator int(LayerMask m) => m.m_Mask;
    public static implicit operator LayerMask(int i) => new() { m_Mask = i };
    public static int NameToLayer(string layerName)
    {
        if (string.IsNullOrEmpty(layerName)) return -1;
        // An unknown name is registered as a new layer here, while the engine returns -1 for a
        // name the project doesn't define.
        if (!names.Contains(layerName) && names.Count < 32) names.Add(layerName);
        return names.IndexOf(layerName);
    }
    public static string LayerToName(int layer) => layer >= 0 && layer < names.Count ? names[layer] ?? "" : "";
    public static int GetMask(params string[] layerNames) => layerNames.Select(NameToLayer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
}
