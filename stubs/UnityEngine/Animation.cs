// Stand-in for the engine's Animator and animation assets. A controller holds clips (name, length, events); a
// trigger (or Play) starts the clip of the same name; each frame advances it by deltaTime*speed and, as its events'
// times are passed, calls the event's method on every MonoBehaviour of the animator's object (animation events).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine;

public class RuntimeAnimatorController : Object
{
    public AnimationClip[] animationClips = new AnimationClip[0];
    /// <summary>The parameters the controller declares besides the trigger each clip has under its own name.</summary>
    public List<AnimatorControllerParameter> declaredParameters = new();
}

public class AnimationClip : Object
{
    public float length = 1f;
    public bool isLooping { get; set; }
    public AnimationEvent[] events = new AnimationEvent[0];
    public void AddEvent(AnimationEvent e) => events = events.Append(e).OrderBy(x => x.time).ToArray();
}

public sealed class AnimationEvent
{
    public string functionName = "", stringParameter = "";
    public float time, floatParameter;
    public int intParameter;
    public Object objectReferenceParameter;
}

public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
public sealed class AnimatorControllerParameter
{
    public string name = "";
    public AnimatorControllerParameterType type = AnimatorControllerParameterType.Trigger;
    public int nameHash => Animator.StringToHash(name);
}

public struct AnimatorStateInfo
{
    internal int hash;
    public float length { get; internal set; }
    public float normalizedTime { get; internal set; }
    public bool IsName(string name) => hash != 0 && hash == Animator.StringToHash(name);
    // The stand-in's states carry no tags.
    public bool IsTag(string tag) => false;
}

public class Animator : Behaviour
{
    public RuntimeAnimatorController runtimeAnimatorController;
    public float speed = 1f;
    [NonSerialized] Dictionary<int, object> values = new();
    [NonSerialized] AnimationClip current;
    [NonSerialized] float clipTime, lastFired;
    static readonly Dictionary<int, string> hashNames = new();

    // FNV-1a of the name; the name is kept so that a hashed trigger finds its clip.
    public static int StringToHash(string name)
    {
        uint h = 2166136261;
        foreach (char c in name) h = (h ^ c) * 16777619;
        hashNames[(int)h] = name;
        return (int)h;
    }
    AnimationClip[] Clips => runtimeAnimatorController?.animationClips ?? new AnimationClip[0];
    public AnimatorControllerParameter[] parameters
    {
        get
        {
            var list = runtimeAnimatorController?.declaredParameters.ToList() ?? new();
            list.AddRange(Clips.Where(c => c != null && !list.Any(p => p.name == c.name)).Select(c => new AnimatorControllerParameter { name = c.name }));
            return list.ToArray();
        }
    }
    AnimationClip ClipFor(int hash) => hashNames.TryGetValue(hash, out string n) ? Clips.FirstOrDefault(c => c != null && string.Equals(c.name, n, StringComparison.OrdinalIgnoreCase)) : null;

    // A trigger with a clip of its name starts it (and is used up); one without only sets the parameter.
    public void SetTrigger(string name) => SetTrigger(StringToHash(name));
    public void SetTrigger(int id) { AnimationClip clip = ClipFor(id); values[id] = clip == null; if (clip != null) Begin(clip, 0f); }
    public void ResetTrigger(string name) => values[StringToHash(name)] = false;
    public void ResetTrigger(int id) => values[id] = false;
    T Get<T>(int id) => values.TryGetValue(id, out object v) && v is T t ? t : default;
    public void SetBool(string name, bool v) => values[StringToHash(name)] = v;
    public void SetBool(int id, bool v) => values[id] = v;
    public bool GetBool(string name) => Get<bool>(StringToHash(name));
    public bool GetBool(int id) => Get<bool>(id);
    public void SetFloat(string name, float v) => values[StringToHash(name)] = v;
    public void SetFloat(int id, float v) => values[id] = v;
    public float GetFloat(string name) => Get<float>(StringToHash(name));
    public float GetFloat(int id) => Get<float>(id);
    public void SetInteger(string name, int v) => values[StringToHash(name)] = v;
    public void SetInteger(int id, int v) => values[id] = v;
    public int GetInteger(string name) => Get<int>(StringToHash(name));
    public void Play(string stateName, int layer = -1, float normalizedTime = 0f) { AnimationClip clip = ClipFor(StringToHash(stateName)); if (clip != null) Begin(clip, normalizedTime * clip.length); }
    void Begin(AnimationClip clip, float t) { current = clip; clipTime = t; lastFired = t > 0f ? t : -1f; }

    public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => current == null ? new AnimatorStateInfo()
        : new AnimatorStateInfo { hash = StringToHash(current.name), length = current.length, normalizedTime = current.length > 0f ? clipTime / current.length : 1f };
    // The stand-in has no transitions, so never a next state.
    public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo();

    internal override void EngineUpdate()
    {
        AnimationClip clip = current;
        if (clip == null) return;
        clipTime += Time.deltaTime * speed;
        float from = lastFired;
        if (clip.isLooping && clip.length > 0f)
        {
            for (; clipTime >= clip.length && current == clip; from = -1f) { clipTime -= clip.length; lastFired = -1f; Fire(clip, from, clip.length); }
            if (current == clip) { lastFired = clipTime; Fire(clip, from, clipTime); }
        }
        else if (clipTime < clip.length) { lastFired = clipTime; Fire(clip, from, clipTime); }
        else { current = null; Fire(clip, from, clip.length); }
    }

    // Sends the events with from < time <= to to the object's behaviours by method name, with the event's
    // string, int, float or object parameter if the method takes one.
    void Fire(AnimationClip clip, float from, float to)
    {
        foreach (var e in clip.events.Where(e => e.time > from && e.time <= to).ToArray())
        {
            bool received = false;
            foreach (var mb in GetComponents<MonoBehaviour>().Where(m => m.isActiveAndEnabled))
            {
                MethodInfo m = Engine.FindMethod(mb.GetType(), e.functionName, null, true);
                if (m == null) continue;
                received = true;
                Type pt = m.GetParameters().FirstOrDefault()?.ParameterType;
                object arg = pt == typeof(string) ? e.stringParameter : pt == typeof(int) ? e.intParameter : pt == typeof(float) ? e.floatParameter : pt == typeof(AnimationEvent) ? e : e.objectReferenceParameter;
                Engine.Guard(() => m.Invoke(mb, pt == null ? null : new[] { arg }));
            }
            if (!received) Debug.LogError("'" + name + "' AnimationEvent '" + e.functionName + "' on animation '" + clip.name + "' has no receiver! Are you missing a component?");
        }
    }
}
