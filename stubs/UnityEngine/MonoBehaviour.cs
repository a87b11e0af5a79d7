// Stand-in for the engine's MonoBehaviour, coroutines and their yield values, and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    [NonSerialized] internal bool started;
    internal static List<(MonoBehaviour owner, string name, float due, float repeat)> invokes = new();

    public static void print(object message) => Debug.Log(message);

    public Coroutine StartCoroutine(IEnumerator routine) => Start(routine, null);
    public Coroutine StartCoroutine(string methodName, object value = null)
    {
        MethodInfo m = Engine.FindMethod(GetType(), methodName, value?.GetType(), value == null);
        if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
        return Start((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
    }
    // Runs the routine at once up to its first yield, as the engine does.
    Coroutine Start(IEnumerator routine, string methodName)
    {
        if (routine == null) throw new NullReferenceException("routine is null");
        if (destroyed || !gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!"); return null; }
        var co = new Coroutine { owner = this, routine = routine, methodName = methodName };
        Engine.coroutines.Add(co);
        co.MoveNext();
        return co;
    }
    public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
    public void StopCoroutine(IEnumerator routine) { foreach (var c in Mine()) if (c.routine == routine) c.done = true; }
    public void StopCoroutine(string methodName) { foreach (var c in Mine()) if (c.methodName == methodName) c.done = true; }
    public void StopAllCoroutines() { foreach (var c in Mine()) c.done = true; }
    IEnumerable<Coroutine> Mine() => Engine.coroutines.Where(c => c.owner == (object)this && !c.done).ToArray();

    public void Invoke(string methodName, float time) => invokes.Add((this, methodName, Time.time + time, -1f));
    public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add((this, methodName, Time.time + time, repeatRate));
    public void CancelInvoke() => invokes.RemoveAll(i => i.owner == (object)this);
    public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.owner == (object)this && i.name == methodName);
    public bool IsInvoking(string methodName) => invokes.Any(i => i.owner == (object)this && i.name == methodName);
    internal static void RunInvokes()
    {
        invokes.RemoveAll(i => i.owner.destroyed);
        foreach (var i in invokes.Where(i => i.due <= Time.time).ToArray())
        {
            invokes.Remove(i);
            if (i.repeat > 0f) invokes.Add((i.owner, i.name, i.due + i.repeat, i.repeat));
            if (i.owner.gameObject.activeInHierarchy) Engine.Call(i.owner, i.name);
        }
    }
}

public class YieldInstruction { }

public sealed class Coroutine : YieldInstruction
{
    internal enum Phase { Fixed, Update, EndOfFrame }
    internal MonoBehaviour owner;
    internal IEnumerator routine;
    internal string methodName;
    internal bool done;
    object waitingOn;
    int yieldFrame, yieldTick;
    float resumeTime;

    // null, WaitForSeconds, custom instructions and nested coroutines resume in the Update phase of a later frame;
    // WaitForFixedUpdate and WaitForEndOfFrame in the next phase of their kind.
    internal bool ReadyIn(Phase phase, int phaseTick)
    {
        if (yieldTick >= phaseTick) return false;
        if (waitingOn is WaitForFixedUpdate) return phase == Phase.Fixed;
        if (waitingOn is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
        if (phase != Phase.Update || Time.frameCount <= yieldFrame) return false;
        if (waitingOn is WaitForSeconds) return Time.time >= resumeTime;
        if (waitingOn is Coroutine c) return c.done;
        if (waitingOn is CustomYieldInstruction y) try { return !y.keepWaiting; } catch (Exception e) { Engine.Fail(e); done = true; return false; }
        return true;
    }

    internal void MoveNext()
    {
        try { done = !routine.MoveNext(); }
        catch (Exception e) { Engine.Fail(e); done = true; }
        if (done)
        {
            // A routine waiting on this one goes on at once, as in the engine.
            foreach (var c in Engine.coroutines.Where(c => c.waitingOn == this && !c.done).ToArray()) c.MoveNext();
            return;
        }
        object cur = routine.Current;
        if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) cur = owner.StartCoroutine(nested);
        waitingOn = cur;
        yieldFrame = Time.frameCount;
        yieldTick = Engine.tick;
        if (cur is WaitForSeconds w) resumeTime = Time.time + w.seconds;
    }
}

public sealed class WaitForSeconds : YieldInstruction
{
    internal float seconds;
    public WaitForSeconds(float seconds) { this.seconds = seconds; }
}
public sealed class WaitForFixedUpdate : YieldInstruction { }
public sealed class WaitForEndOfFrame : YieldInstruction { }

public abstract class CustomYieldInstruction : IEnumerator
{
    public abstract bool keepWaiting { get; }
    public object Current => null;
    public bool MoveNext() => keepWaiting;
    public virtual void Reset() { }
}
public sealed class WaitUntil : CustomYieldInstruction
{
    readonly Func<bool> predicate;
    public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => !predicate();
}
public sealed class WaitWhile : CustomYieldInstruction
{
    readonly Func<bool> predicate;
    public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
    public override bool keepWaiting => predicate();
}
