// Stand-in for the engine's UnityEngine.Events: UnityEvent with runtime listeners, plus persistent calls (target +
// method name, as scene and prefab files wire them; Instantiate remaps their targets as the engine does).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
namespace UnityEngine.Events;

public delegate void UnityAction();
public delegate void UnityAction<T0>(T0 arg0);
public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

[Serializable]
public class PersistentCall
{
    public Object target;
    public string methodName;
    public bool hasArgument;
    public object argument;
}

[Serializable]
public abstract class UnityEventBase
{
    [SerializeField] List<PersistentCall> m_PersistentCalls = new();
    [NonSerialized] protected List<Delegate> listeners = new();
    /// <summary>Host-facing: wires target.methodName the way a scene or prefab file does.</summary>
    public void AddPersistentListener(Object target, string methodName) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName });
    /// <summary>Host-facing: as above, with the fixed argument a scene file gives the call (a bool, int, string or Object).</summary>
    public void AddPersistentListener(Object target, string methodName, object argument) => m_PersistentCalls.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });
    public void RemoveAllListeners() => listeners.Clear();
    protected void InvokeAll(params object[] args)
    {
        foreach (var call in m_PersistentCalls.Where(c => c.target != null).ToArray())
        {
            object[] a = call.hasArgument ? new[] { call.argument } : args;
            MethodInfo m = call.target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(x => x.Name == call.methodName && !x.IsGenericMethod && (call.hasArgument ? x.GetParameters().Length == 1 : x.GetParameters().Length <= args.Length)) ?? throw new MissingMethodException(call.target.GetType().Name, call.methodName);
            m.Invoke(m.IsStatic ? null : call.target, a.Take(m.GetParameters().Length).ToArray());
        }
        foreach (var l in listeners.ToArray()) l.DynamicInvoke(args);
    }
}

[Serializable]
public class UnityEvent : UnityEventBase
{
    public void AddListener(UnityAction call) => listeners.Add(call);
    public void RemoveListener(UnityAction call) => listeners.Remove(call);
    public void Invoke() => InvokeAll();
}

[Serializable]
public class UnityEvent<T0> : UnityEventBase
{
    public void AddListener(UnityAction<T0> call) => listeners.Add(call);
    public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
    public void Invoke(T0 arg0) => InvokeAll(arg0);
}
