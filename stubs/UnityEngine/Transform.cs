// Stand-in for the engine's Transform and RectTransform: hierarchy, local/world position, rotation and scale.
// RectTransform keeps anchors, pivot and size as plain data (no layout engine): its rect is sized from the parent's
// rect and the anchors (a root canvas covers the screen), as the engine does; anchoredPosition is localPosition's x, y.
using System;
using System.Collections;
using System.Collections.Generic;
namespace UnityEngine;

/// <summary>
/// Plain-data versions of the engine's transforms: each node holds its local position, rotation and
/// scale plus its parent and ordered children. World values are composed up the parent chain on
/// every read, so nothing is cached and a change to a parent shows at once in every descendant.
/// </summary>
public enum Space { World, Self }

public class Transform : Component, IEnumerable
{
    [NonSerialized] internal Transform parentT;
    [NonSerialized] internal List<Transform> children = new List<Transform>();
    [SerializeField] internal Vector3 m_LocalPosition, m_LocalScale = Vector3.one;
    [SerializeField] internal Quaternion m_LocalRotation = Quaternion.identity;

    internal void TakeOver(Transform old)
    {
        m_LocalPosition = old.m_LocalPosition; m_LocalRotation = old.m_LocalRotation; m_LocalScale = old.m_LocalScale;
        parentT = old.parentT; children = old.children;
        if (parentT != null) parentT.children[parentT.children.IndexOf(old)] = this;
        foreach (var c in children) c.parentT = this;
    }
    // This transform and its descendants, depth first (inactive branches left out unless asked for).
    internal List<Transform> Tree(bool includeInactive = true)
    {
        var list = new List<Transform>();
        if (!includeInactive && !gameObject.activeInHierarchy) return list;
        list.Add(this);
        foreach (var c in children.ToArray()) list.AddRange(c.Tree(includeInactive));
        return list;
    }

    public Transform parent { get => parentT; set => SetParent(value, true); }
    public Transform root => parentT == null ? this : parentT.root;
    public int childCount => children.Count;
    public Transform GetChild(int index) => children[index];
    public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    public void SetParent(Transform p) => SetParent(p, true);
    public void SetParent(Transform p, bool worldPositionStays)
    {
        Vector3 pos = position, scale = lossyScale;
        Quaternion rot = rotation;
        SetParentRaw(p);
        if (worldPositionStays)
        {
            position = pos; rotation = rot;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
        }
        if (p != null && p.gameObject.prefab) foreach (var t in Tree()) t.gameObject.prefab = true;
        Engine.RefreshTree(gameObject);
    }
    internal void SetParentRaw(Transform p)
    {
        parentT?.children.Remove(this);
        parentT = p;
        p?.children.Add(this);
    }
    public Transform Find(string n)
    {
        Transform t = this;
        foreach (var part in n.Split('/')) if ((t = part == ".." ? t.parentT : t.children.Find(c => c.name == part)) == null) return null;
        return t;
    }
    public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.parentT) if (t == p) return true; return false; }
    /// <summary>
    /// A root always answers 0 here, whereas the engine gives a root its place among the scene's
    /// root objects.
    /// </summary>
    public int GetSiblingIndex() => parentT == null ? 0 : parentT.children.IndexOf(this);
    public void SetSiblingIndex(int index)
    {
        // A root is left where it is here, whereas the engine reorders the scene's root objects.
        if (parentT == null) return;
        parentT.children.Remove(this);
        parentT.children.Insert(Math.Max(0, Math.Min(index, parentT.children.Count)), this);
    }
    public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    public void SetAsFirstSibling() => SetSiblingIndex(0);

    static float Div(float a, float b) => b == 0f ? 0f : a / b;
    public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
    public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value.normalized; }
    public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
    public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }
    public Vector3 position { get => parentT == null ? m_LocalPosition : parentT.TransformPoint(m_LocalPosition); set => m_LocalPosition = parentT == null ? value : parentT.InverseTransformPoint(value); }
    public Quaternion rotation { get => parentT == null ? m_LocalRotation : parentT.rotation * m_LocalRotation; set => m_LocalRotation = (parentT == null ? value : Quaternion.Inverse(parentT.rotation) * value).normalized; }
    public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
    public Vector3 lossyScale => parentT == null ? m_LocalScale : Vector3.Scale(parentT.lossyScale, m_LocalScale);
    public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * Vector3.right;
    public Vector3 up => rotation * Vector3.up;

    public Vector3 TransformPoint(Vector3 p)
    {
        Vector3 v = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
        return parentT == null ? v : parentT.TransformPoint(v);
    }
    public Vector3 InverseTransformPoint(Vector3 p)
    {
        Vector3 v = Quaternion.Inverse(m_LocalRotation) * ((parentT == null ? p : parentT.InverseTransformPoint(p)) - m_LocalPosition);
        return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
    }
    public Vector3 TransformDirection(Vector3 d) => rotation * d;
    public void Translate(Vector3 translation, Space relativeTo = Space.Self) => position += relativeTo == Space.World ? translation : TransformDirection(translation);
    public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
    {
        if (relativeTo == Space.Self) localRotation = m_LocalRotation * Quaternion.Euler(eulers); else rotation = Quaternion.Euler(eulers) * rotation;
    }
    public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));
    public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self) => rotation = Quaternion.AngleAxis(angle, relativeTo == Space.Self ? TransformDirection(axis) : axis) * rotation;
    public void RotateAround(Vector3 point, Vector3 axis, float angle)
    {
        Quaternion q = Quaternion.AngleAxis(angle, axis);
        position = point + q * (position - point);
        rotation = q * rotation;
    }
    public void LookAt(Transform target) => LookAt(target.position, Vector3.up);
    public void LookAt(Vector3 worldPosition) => LookAt(worldPosition, Vector3.up);
    public void LookAt(Vector3 worldPosition, Vector3 worldUp) { if ((worldPosition - position).sqrMagnitude > 0f) rotation = Quaternion.LookRotation(worldPosition - position, worldUp); }
}

public sealed class RectTransform : Transform
{
    public Vector2 anchorMin = new(0.5f, 0.5f), anchorMax = new(0.5f, 0.5f), pivot = new(0.5f, 0.5f), sizeDelta = new(100f, 100f);
    /// <summary>
    /// Read and written as local x and y whatever the anchors and pivot, whereas the engine
    /// measures it from the anchor reference point, so the two agree only when that point sits on
    /// the parent's pivot.
    /// </summary>
    public Vector2 anchoredPosition { get => m_LocalPosition; set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
    public Vector3 anchoredPosition3D { get => m_LocalPosition; set => m_LocalPosition = value; }
    Vector2 ParentSize => parentT is RectTransform p ? p.rect.size : new Vector2(Screen.width, Screen.height);
    public Rect rect
    {
        get
        {
            // A root canvas covers the screen, as a screen-space canvas does.
            Vector2 size = parentT == null && GetComponent<Canvas>() != null ? ParentSize : Vector2.Scale(ParentSize, anchorMax - anchorMin) + sizeDelta;
            return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
        }
    }
    public Vector2 offsetMin
    {
        get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
        set { Vector2 d = value - offsetMin; sizeDelta -= d; anchoredPosition += Vector2.Scale(d, Vector2.one - pivot); }
    }
    public Vector2 offsetMax
    {
        get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
        set { Vector2 d = value - offsetMax; sizeDelta += d; anchoredPosition += Vector2.Scale(d, pivot); }
    }
}
