// Stand-in for the engine's object model: UnityEngine.Object (with its "fake null"), GameObject, Component,
// Behaviour. Instantiate clones a hierarchy and remaps references; Destroy is deferred to the end of the frame.
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
namespace UnityEngine;

public class Object
{
    [NonSerialized] static int nextId;
    [NonSerialized] internal int id = ++nextId;
    [NonSerialized] internal bool destroyed;
    [NonSerialized] string objName = "";

    public string name
    {
        get => this is Component c ? c.gameObject.objName : objName;
        set { if (this is Component c) c.gameObject.objName = value; else objName = value; }
    }
    public int GetInstanceID() => id;
    public override int GetHashCode() => id;
    public override bool Equals(object other) => ReferenceEquals(this, other) || (other is Object o && this == o) || (other == null && destroyed);
    public override string ToString() => name + " (" + GetType().FullName + ")";

    static bool IsNull(Object o) => (object)o == null || o.destroyed;
    public static implicit operator bool(Object o) => !IsNull(o);
    public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
    public static bool operator !=(Object a, Object b) => !(a == b);

    // Without a parent the clone keeps the original's world pose; under a parent, its local one unless asked otherwise.
    public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null, true);
    public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays = false) where T : Object
    {
        Transform t = (original as GameObject)?.transform ?? (original as Component)?.transform;
        return Clone(original, parent, worldPositionStays && t != null, t?.position ?? default, t?.rotation ?? default);
    }
    public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent = null) where T : Object => Clone(original, parent, true, position, rotation);

    static T Clone<T>(T original, Transform parent, bool world, Vector3 pos, Quaternion rot) where T : Object
    {
        if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
        GameObject src = original as GameObject ?? (original as Component)?.gameObject;
        var map = new Dictionary<Object, Object>();
        if (src == null)
        {
            var copy = original is Material m ? new Material(m) : (Object)Activator.CreateInstance(original.GetType(), true);
            CopyFields(original, copy, map, 0);
            copy.name = original.name + "(Clone)";
            return (T)copy;
        }
        var pairs = new List<(Component, Component)>();
        GameObject root = CloneTree(src, map, pairs);
        root.name = src.name + "(Clone)";
        foreach (var (from, to) in pairs) CopyFields(from, to, map, 0);
        if (parent != null) root.transform.SetParentRaw(parent);
        if (world) { root.transform.position = pos; root.transform.rotation = rot; }
        foreach (var t in root.transform.Tree()) t.gameObject.prefab = parent != null && parent.gameObject.prefab;
        Engine.RefreshTree(root);
        return (T)map[original];
    }

    static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
    {
        var go = new GameObject(src.name) { prefab = true, sceneObject = false, tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelf };
        if (src.transform is RectTransform) go.AddComponent<RectTransform>();
        map[src] = go;
        foreach (var c in src.components)
        {
            var copy = c is Transform ? go.transform : (Component)Activator.CreateInstance(c.GetType(), true);
            if (!(c is Transform)) go.Attach(copy);
            map[c] = copy;
            pairs.Add((c, copy));
        }
        foreach (Transform child in src.transform) CloneTree(child.gameObject, map, pairs).transform.SetParentRaw(go.transform);
        return go;
    }

    // Copies what the engine serializes: every instance field that is not [NonSerialized], readonly or a delegate.
    // Objects inside the cloned hierarchy are remapped; arrays, lists and [Serializable] classes are copied;
    // other containers and classes keep what the clone's constructor gave them (the engine doesn't serialize them).
    internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
    {
        // Private fields are copied whether or not they carry [SerializeField], unlike the engine,
        // which serializes a private field only when it has that attribute, so a clone here keeps
        // private state that an engine clone would reset to its constructor value.
        for (Type t = src.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (!f.IsNotSerialized && !f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType) && CloneValue(f.GetValue(src), map, depth, out object v))
                    f.SetValue(dst, v);
    }

    static bool CloneValue(object v, Dictionary<Object, Object> map, int depth, out object result)
    {
        result = v;
        Type t = v?.GetType();
        if (v is Object o) { if (map.TryGetValue(o, out Object r)) result = r; return true; }
        // A null field of a [Serializable] class type stays null in the clone, whereas the
        // engine's serializer has no null for such classes and gives the clone a new instance.
        if (v == null || v is string || t.IsValueType) return true;
        if (depth > 8) return false;
        if (v is Array a)
        {
            var na = Array.CreateInstance(t.GetElementType(), a.Length);
            for (int i = 0; i < a.Length; i++) { CloneValue(a.GetValue(i), map, depth + 1, out object e); na.SetValue(e, i); }
            result = na;
            return true;
        }
        if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
        {
            var nl = (IList)Activator.CreateInstance(t);
            foreach (var e in (IList)v) { CloneValue(e, map, depth + 1, out object ne); nl.Add(ne); }
            result = nl;
            return true;
        }
        if (!t.IsSerializable || v is IEnumerable || v is Delegate) return false;
        result = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
            ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
        CopyFields(v, result, map, depth + 1);
        return true;
    }

    public static void Destroy(Object obj) => Destroy(obj, 0f);
    public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
    public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
    /// <summary>
    /// Marks the root of the target's hierarchy, so a nested object takes its whole hierarchy
    /// across loads; the engine accepts only root GameObjects, or components on them, and for a
    /// nested object it warns and keeps nothing.
    /// </summary>
    public static void DontDestroyOnLoad(Object target)
    {
        GameObject go = target as GameObject ?? (target as Component)?.gameObject;
        if (go != null) go.transform.root.gameObject.dontDestroy = true;
    }
    public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
    public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();
    public static Object[] FindObjectsOfType(Type type) => Engine.objects.Where(g => !g.prefab && g.activeInHierarchy)
        .SelectMany(g => g.components.Cast<Object>().Prepend(g)).Where(type.IsInstanceOfType).ToArray();
}

public sealed class GameObject : Object
{
    [NonSerialized] internal List<Component> components = new List<Component>();
    [NonSerialized] internal bool activeSelfFlag = true, prefab, dontDestroy, sceneObject = Engine.BuildingScene;
    [NonSerialized] internal Scene ownerScene = SceneManager.active;
    public string tag = "Untagged";
    public int layer;

    public GameObject() : this("New Game Object") { }
    public GameObject(string name, params Type[] components)
    {
        this.name = name;
        Attach(new Transform());
        Engine.objects.Add(this);
        foreach (var t in components) AddComponent(t);
    }

    public Transform transform => (Transform)components[0];
    public GameObject gameObject => this;
    public Scene scene => ownerScene;
    public bool activeSelf => activeSelfFlag;
    public bool activeInHierarchy => !destroyed && activeSelfFlag && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
    public void SetActive(bool value)
    {
        if (activeSelfFlag == value) return;
        activeSelfFlag = value;
        Engine.RefreshTree(this);
    }
    public bool CompareTag(string tag) => this.tag == tag;

    internal void Attach(Component c)
    {
        c.owner = this;
        if (c is Transform && components.Count > 0) components[0] = c; else components.Add(c);
    }

    public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
    // A RectTransform replaces the Transform and keeps its place in the hierarchy; required components come first.
    public Component AddComponent(Type type)
    {
        if (type == typeof(Transform) || (type == typeof(RectTransform) && transform is RectTransform)) return transform;
        if (type == typeof(RectTransform))
        {
            var rt = new RectTransform();
            rt.TakeOver(transform);
            transform.destroyed = true;
            Attach(rt);
            return rt;
        }
        foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                if (r != null && GetComponent(r) == null) AddComponent(r);
        var comp = (Component)Activator.CreateInstance(type, true);
        Attach(comp);
        Engine.Refresh(comp);
        return comp;
    }

    public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
    public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
    public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
    public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
    public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.Tree(includeInactive).SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
    public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
    public T[] GetComponentsInParent<T>(bool includeInactive = false)
    {
        var list = new List<T>();
        for (Transform t = transform; t != null; t = t.parent)
            if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.GetComponents<T>());
        return list.ToArray();
    }

    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
    {
        bool received = false;
        foreach (var mb in GetComponents<MonoBehaviour>()) received |= Engine.Send(mb, methodName, value);
        if (!received && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
    }

    // Active objects only; "a/b" is a path from a root object, "/a" a root object.
    public static GameObject Find(string name)
    {
        string[] parts = name.TrimStart('/').Split('/', 2);
        foreach (var go in Engine.objects.ToArray())
        {
            if (go.prefab || !go.activeInHierarchy || go.name != parts[0]) continue;
            if (parts.Length == 1 && !name.StartsWith("/")) return go;
            if (go.transform.parent != null) continue;
            Transform t = parts.Length == 1 ? go.transform : go.transform.Find(parts[1]);
            if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
        }
        return null;
    }
    public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.objects.Where(g => !g.prefab && g.activeInHierarchy && g.tag == tag).ToArray();
    public static GameObject FindWithTag(string tag) => FindGameObjectsWithTag(tag).FirstOrDefault();
}

public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

public class Component : Object
{
    [NonSerialized] internal GameObject owner;
    [NonSerialized] internal bool awoken;
    public GameObject gameObject => owner;
    public Transform transform => owner.transform;
    public string tag { get => owner.tag; set => owner.tag = value; }
    public bool CompareTag(string tag) => owner.tag == tag;
    public T GetComponent<T>() => owner.GetComponent<T>();
    public Component GetComponent(Type type) => owner.GetComponent(type);
    public T[] GetComponents<T>() => owner.GetComponents<T>();
    public T GetComponentInChildren<T>(bool includeInactive = false) => owner.GetComponentInChildren<T>(includeInactive);
    public T[] GetComponentsInChildren<T>(bool includeInactive = false) => owner.GetComponentsInChildren<T>(includeInactive);
    public T GetComponentInParent<T>() => owner.GetComponentInParent<T>();
    public T[] GetComponentsInParent<T>(bool includeInactive = false) => owner.GetComponentsInParent<T>(includeInactive);
    public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => owner.SendMessage(methodName, value, options);

    // Engine-side hooks of the stand-in's own components (network identity, animator, ...).
    internal virtual void EngineAwake() { }
    internal virtual void EngineDestroy() { }
    internal virtual void EngineUpdate() { }
}

public class Behaviour : Component
{
    [SerializeField] bool m_Enabled = true;
    [NonSerialized] internal bool isOn;
    public bool enabled { get => m_Enabled; set { if (m_Enabled == value) return; m_Enabled = value; if (owner != null) Engine.Refresh(this); } }
    public bool isActiveAndEnabled => isOn;
}
