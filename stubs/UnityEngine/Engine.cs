// Stand-in for the engine's player loop, for the host: Engine.Step runs one frame in the engine's order,
// Engine.Reset clears all engine state, Engine.CreatePrefab makes an object outside every scene (like a prefab
// asset). Also Time, and the life-cycle messages (Awake, OnEnable, Start, ..., OnDestroy) sent by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
namespace UnityEngine;

public static class Engine
{
    internal static List<GameObject> objects = new();
    internal static List<KeyValuePair<Object, float>> pendingDestroy = new();
    internal static List<Coroutine> coroutines = new();
    internal static bool inStep, inBuilder;
    internal static int tick;
    internal static bool BuildingScene => !inStep || inBuilder;

    /// <summary>Exceptions thrown by game code inside engine callbacks: logged and kept here, and the frame goes on.</summary>
    public static List<Exception> Exceptions { get; } = new();

    /// <summary>A GameObject outside every scene, like a prefab asset: no life cycle, survives LoadScene.</summary>
    public static GameObject CreatePrefab(string name) => new GameObject(name) { prefab = true, sceneObject = false };

    /// <summary>Advances Time by seconds and runs one frame: Start, FixedUpdate, WaitForFixedUpdate coroutines, Update,
    /// Invoke, coroutines, animators and agents, LateUpdate, WaitForEndOfFrame coroutines, Destroy, LoadScene.</summary>
    public static void Step(float seconds)
    {
        if (inStep) throw new InvalidOperationException("Engine.Step called inside a frame");
        inStep = true;
        try
        {
            Time.Advance(seconds);
            for (bool again = true; again;)
            {
                again = false;
                foreach (var mb in Live<MonoBehaviour>()) if (!mb.started && mb.isOn) { mb.started = again = true; Call(mb, "Start"); }
            }
            Message("FixedUpdate");
            RunCoroutines(Coroutine.Phase.Fixed);
            Message("Update");
            MonoBehaviour.RunInvokes();
            RunCoroutines(Coroutine.Phase.Update);
            foreach (var b in Live<Behaviour>()) if (b.isOn) Guard(b.EngineUpdate);
            Message("LateUpdate");
            RunCoroutines(Coroutine.Phase.EndOfFrame);
            foreach (var p in pendingDestroy.ToArray()) if (p.Value <= Time.time) { pendingDestroy.Remove(p); DestroyNow(p.Key); }
            SceneManager.RunPendingLoad();
            Input.EndFrame();
        }
        finally { inStep = false; }
    }

    /// <summary>Destroys every object (DontDestroyOnLoad ones and prefabs too) and clears the engine's static state:
    /// Time, Input, Screen, registered resources, the network tables and the matchmaker. Scene builders stay registered.</summary>
    public static void Reset()
    {
        foreach (var go in objects.Where(g => g.transform.parent == null).ToArray()) DestroyNow(go);
        objects.Clear(); pendingDestroy.Clear(); coroutines.Clear(); MonoBehaviour.invokes.Clear();
        Time.Reset(); Input.Reset(); Screen.Reset(); Resources.Reset(); SceneManager.Reset();
        NetworkServer.Reset(); NetworkClient.ShutdownAll(); ClientScene.Reset(); NetworkMatch.Reset();
        NetworkManager.singleton = null;
        Exceptions.Clear();
        inStep = inBuilder = false;
    }

    internal static void Guard(System.Action a) { try { a(); } catch (Exception e) { Fail(e); } }
    internal static void Fail(Exception e)
    {
        while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
        Exceptions.Add(e);
        Debug.LogException(e);
    }

    static readonly Dictionary<string, MethodInfo> methods = new();
    // The method a message calls: by name, taking nothing (or an argument of that type, or any one argument).
    internal static MethodInfo FindMethod(Type type, string name, Type arg = null, bool anyArg = false)
    {
        string key = type.FullName + ":" + name + ":" + (anyArg ? "*" : arg?.FullName);
        if (methods.TryGetValue(key, out MethodInfo m)) return m;
        for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
            m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).FirstOrDefault(x =>
            {
                var ps = x.GetParameters();
                return x.Name == name && !x.IsGenericMethod && (anyArg ? ps.Length <= 1 : arg == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(arg));
            });
        return methods[key] = m;
    }
    internal static void Call(Component c, string message)
    {
        MethodInfo m = c is MonoBehaviour ? FindMethod(c.GetType(), message) : null;
        if (m != null) Guard(() => { if (m.Invoke(c, null) is IEnumerator routine) ((MonoBehaviour)c).StartCoroutine(routine); });
    }
    internal static bool Send(MonoBehaviour mb, string name, object value)
    {
        MethodInfo m = FindMethod(mb.GetType(), name, value?.GetType(), value == null) ?? FindMethod(mb.GetType(), name);
        if (m != null) Guard(() => m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value }));
        return m != null;
    }
    static T[] Live<T>() => objects.Where(g => !g.prefab).SelectMany(g => g.components).OfType<T>().ToArray();
    static void Message(string message) { foreach (var mb in Live<MonoBehaviour>()) if (mb.started && mb.isOn) Call(mb, message); }
    static void RunCoroutines(Coroutine.Phase phase)
    {
        int phaseTick = ++tick;
        foreach (var co in coroutines.ToArray()) if (!co.done && co.ReadyIn(phase, phaseTick)) co.MoveNext();
        coroutines.RemoveAll(c => c.done);
    }

    internal static void RefreshTree(GameObject go)
    {
        foreach (var c in go.components.ToArray()) Refresh(c);
        foreach (var t in go.transform.children.ToArray()) RefreshTree(t.gameObject);
    }
    // Brings a component's life cycle in line with its object's activity and its enabled flag.
    internal static void Refresh(Component c)
    {
        GameObject go = c.gameObject;
        if (c.destroyed || go == null || go.prefab) return;
        if (go.activeInHierarchy && !c.awoken)
        {
            c.awoken = true;
            Guard(c.EngineAwake);
            Call(c, "Awake");
        }
        if (!(c is Behaviour b) || b.destroyed) return;
        bool on = go.activeInHierarchy && b.enabled;
        if (on == b.isOn) return;
        b.isOn = on;
        Call(c, on ? "OnEnable" : "OnDisable");
        if (!go.activeInHierarchy) (b as MonoBehaviour)?.StopAllCoroutines();
    }

    // OnDisable on the enabled behaviours, then OnDestroy on those that awoke; a GameObject takes its children along.
    internal static void DestroyNow(Object obj)
    {
        if ((object)obj == null || obj.destroyed) return;
        if (obj is Transform t && !t.gameObject.destroyed) { Debug.LogError("Destroying the transform component is not permitted."); return; }
        GameObject go = obj as GameObject;
        if (go == null && !(obj is Component)) { obj.destroyed = true; return; }
        var tree = go?.transform.Tree() ?? new List<Transform>();
        var comps = go == null ? new List<Component> { (Component)obj } : tree.SelectMany(x => x.gameObject.components).ToList();
        foreach (var b in comps.OfType<Behaviour>().Where(b => b.isOn)) { b.isOn = false; Call(b, "OnDisable"); }
        foreach (var c in comps)
        {
            if (c.awoken) { Call(c, "OnDestroy"); Guard(c.EngineDestroy); }
            (c as MonoBehaviour)?.StopAllCoroutines();
            c.destroyed = true;
            if (go == null) c.gameObject.components.Remove(c);
        }
        foreach (var x in tree) { x.gameObject.destroyed = true; objects.Remove(x.gameObject); }
        go?.transform.SetParentRaw(null);
    }
}

public static class Time
{
    public static float deltaTime { get; private set; }
    public static float unscaledDeltaTime { get; private set; }
    public static float fixedDeltaTime { get; set; } = 0.02f;
    public static float time { get; private set; }
    public static float unscaledTime { get; private set; }
    public static float realtimeSinceStartup => unscaledTime;
    public static float timeScale { get; set; } = 1f;
    public static int frameCount { get; private set; }
    public static float timeSinceLevelLoad => time - levelLoadTime;
    internal static float levelLoadTime;
    internal static void Advance(float seconds)
    {
        frameCount++;
        unscaledDeltaTime = seconds;
        unscaledTime += seconds;
        fixedDeltaTime = deltaTime = seconds * timeScale;
        time += deltaTime;
    }
    internal static void Reset() { deltaTime = unscaledDeltaTime = time = unscaledTime = levelLoadTime = 0f; fixedDeltaTime = 0.02f; timeScale = 1f; frameCount = 0; }
}
