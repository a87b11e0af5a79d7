// Stand-in for the engine's UnityEngine.Networking in one process that is server and client at once: identities and
// behaviours, little-endian NetworkWriter/NetworkReader, commands and RPCs read back from the written bytes and
// dispatched to the delegates each class registered, SyncVars, SyncLists, NetworkServer, NetworkClient, ClientScene.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
namespace UnityEngine.Networking;

[AttributeUsage(AttributeTargets.Field)] public class SyncVarAttribute : Attribute { public string hook; }
[AttributeUsage(AttributeTargets.Method)] public class CommandAttribute : Attribute { public int channel; }
[AttributeUsage(AttributeTargets.Method)] public class ClientRpcAttribute : Attribute { public int channel; }
[AttributeUsage(AttributeTargets.Method)] public class TargetRpcAttribute : Attribute { public int channel; }
[AttributeUsage(AttributeTargets.Method)] public class ServerAttribute : Attribute { }
[AttributeUsage(AttributeTargets.Method)] public class ClientAttribute : Attribute { }
[AttributeUsage(AttributeTargets.Method)] public class ServerCallbackAttribute : Attribute { }
[AttributeUsage(AttributeTargets.Method)] public class ClientCallbackAttribute : Attribute { }
[AttributeUsage(AttributeTargets.Class)] public class NetworkSettingsAttribute : Attribute { public int channel; public float sendInterval = 0.1f; }

public static class LogFilter
{
    public enum FilterLevel { Developer, Debug, Info, Warn, Error, Fatal }
    public static FilterLevel current = FilterLevel.Info;
    public static bool logDebug => current <= FilterLevel.Debug;
}

[Serializable]
public struct NetworkInstanceId : IEquatable<NetworkInstanceId>
{
    [SerializeField] uint m_Value;
    public NetworkInstanceId(uint value) { m_Value = value; }
    public uint Value => m_Value;
    public bool IsEmpty() => m_Value == 0;
    public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value == b.m_Value;
    public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.m_Value != b.m_Value;
    public bool Equals(NetworkInstanceId o) => m_Value == o.m_Value;
    public override bool Equals(object o) => o is NetworkInstanceId n && n.m_Value == m_Value;
    public override int GetHashCode() => (int)m_Value;
    public override string ToString() => m_Value.ToString();
}

public class NetworkConnection
{
    public int connectionId;
    public string address;
    public bool isReady, isConnected;
    public List<PlayerController> playerControllers = new();
    public void Disconnect() => isConnected = isReady = false;
}

public class PlayerController
{
    public short playerControllerId;
    public GameObject gameObject;
    public NetworkIdentity unetView;
}

public sealed class NetworkIdentity : MonoBehaviour
{
    public bool localPlayerAuthority;
    [NonSerialized] internal NetworkInstanceId nid;
    [NonSerialized] internal bool onServer, local, authority;
    [NonSerialized] internal NetworkConnection conn;
    public NetworkInstanceId netId => nid;
    public bool isServer => onServer && NetworkServer.active;
    /// <summary>
    /// isClient here needs the object to be spawned on this process's server while the local client
    /// runs; in UNet a pure client also reports true for objects spawned on it.
    /// </summary>
    public bool isClient => onServer && NetworkServer.localClientActive;
    public bool isLocalPlayer => local;
    public bool hasAuthority => local || authority || (isServer && !localPlayerAuthority);
    public NetworkConnection connectionToClient => conn;
    public short playerControllerId { get; internal set; } = -1;

    internal void Each(System.Action<NetworkBehaviour> a) { foreach (var b in GetComponents<NetworkBehaviour>()) Engine.Guard(() => a(b)); }
    // Unspawning: the netId leaves the server's table; the local client hears OnNetworkDestroy.
    internal override void EngineDestroy()
    {
        if (!onServer) return;
        NetworkServer.objects.Remove(nid);
        onServer = authority = false;
        if (NetworkServer.localClientActive) Each(b => b.OnNetworkDestroy());
    }
}

[RequireComponent(typeof(NetworkIdentity))]
public class NetworkBehaviour : MonoBehaviour
{
    public delegate void CmdDelegate(NetworkBehaviour obj, NetworkReader reader);
    static readonly Dictionary<int, (Type type, CmdDelegate func)> commands = new(), rpcs = new();
    [NonSerialized] uint dirtyBits;
    NetworkIdentity Id => GetComponent<NetworkIdentity>();
    public bool isServer => Id?.isServer == true;
    public bool isClient => Id?.isClient == true;
    public bool isLocalPlayer => Id?.isLocalPlayer == true;
    public bool hasAuthority => Id?.hasAuthority == true;
    public NetworkInstanceId netId => Id?.netId ?? default;
    public NetworkConnection connectionToClient => Id?.connectionToClient;
    protected bool syncVarHookGuard { get; set; }
    public uint syncVarDirtyBits => dirtyBits;
    public void SetDirtyBit(uint dirtyBit) => dirtyBits |= dirtyBit;
    protected void SetSyncVar<T>(T value, ref T fieldValue, uint dirtyBit)
    {
        if (EqualityComparer<T>.Default.Equals(value, fieldValue)) return;
        SetDirtyBit(dirtyBit);
        fieldValue = value;
    }

    public virtual bool OnSerialize(NetworkWriter writer, bool initialState) { if (!initialState) writer.WritePackedUInt32(0); return false; }
    public virtual void OnDeserialize(NetworkReader reader, bool initialState) { if (!initialState) reader.ReadPackedUInt32(); }
    public virtual void OnStartServer() { }
    public virtual void OnStartClient() { }
    public virtual void OnStartLocalPlayer() { }
    public virtual void OnStartAuthority() { }
    public virtual void OnNetworkDestroy() { }

    protected static void RegisterCommandDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => commands[cmdHash] = (invokeClass, func);
    protected static void RegisterRpcDelegate(Type invokeClass, int cmdHash, CmdDelegate func) => rpcs[cmdHash] = (invokeClass, func);

    // A command goes to the server, here this process: dropped while no server runs (a client still pending).
    protected void SendCommandInternal(NetworkWriter writer, int channelId, string cmdName)
    {
        // channelId is ignored here, and the check is for an active server in this process; UNet
        // instead requires ClientScene.readyConnection and sends the writer on that channel.
        if (!isLocalPlayer && !hasAuthority) Debug.LogWarning("Trying to send command for object without authority.");
        else if (!NetworkServer.active) Debug.LogError("Send command attempted with no client running [" + cmdName + "].");
        else Dispatch(writer, commands, cmdName);
    }
    // An RPC goes to every client: here this process's own client, when it runs.
    protected void SendRPCInternal(NetworkWriter writer, int channelId, string rpcName)
    {
        if (!isServer) Debug.LogWarning("ClientRpc call on un-spawned object: " + rpcName);
        else if (NetworkServer.localClientActive) Dispatch(writer, rpcs, rpcName);
    }
    // Reads the message back (size, type, hash, netId, arguments) and calls the delegate on that object's behaviour.
    static void Dispatch(NetworkWriter writer, Dictionary<int, (Type type, CmdDelegate func)> table, string name)
    {
        var reader = new NetworkReader(writer.ToArray());
        reader.ReadInt16();
        reader.ReadInt16();
        int hash = (int)reader.ReadPackedUInt32();
        NetworkInstanceId id = reader.ReadNetworkId();
        if (!table.TryGetValue(hash, out var inv)) { Debug.LogError("Found no receiver for incoming " + name + " [" + hash + "] on " + id); return; }
        NetworkBehaviour target = NetworkServer.FindLocalObject(id)?.GetComponents<NetworkBehaviour>().FirstOrDefault(inv.type.IsInstanceOfType);
        if (target == null) Debug.LogWarning("Instance not found when handling " + name + " for netId " + id);
        else inv.func(target, reader);
    }
}

public class NetworkWriter
{
    readonly MemoryStream stream = new();
    readonly BinaryWriter w;
    public NetworkWriter() { w = new BinaryWriter(stream); }
    public short Position => (short)stream.Position;
    public void SeekZero() => stream.Position = 0;
    public byte[] ToArray() => stream.ToArray();
    public void Write(byte v) => w.Write(v);
    public void Write(bool v) => w.Write((byte)(v ? 1 : 0));
    public void Write(short v) => w.Write(v);
    public void Write(ushort v) => w.Write(v);
    public void Write(int v) => w.Write(v);
    public void Write(uint v) => w.Write(v);
    public void Write(long v) => w.Write(v);
    public void Write(ulong v) => w.Write(v);
    public void Write(float v) => w.Write(v);
    public void Write(double v) => w.Write(v);
    /// <summary>
    /// A string whose UTF-8 form passes 65535 bytes gets a wrapped ushort length here, with no
    /// error; UNet's writer throws for a string past its maximum length.
    /// </summary>
    public void Write(string v) { byte[] b = Encoding.UTF8.GetBytes(v ?? ""); Write((ushort)b.Length); w.Write(b); }
    public void Write(Vector2 v) { Write(v.x); Write(v.y); }
    public void Write(Vector3 v) { Write(v.x); Write(v.y); Write(v.z); }
    public void Write(Vector4 v) { Write(v.x); Write(v.y); Write(v.z); Write(v.w); }
    public void Write(Quaternion v) { Write(v.x); Write(v.y); Write(v.z); Write(v.w); }
    public void Write(Color v) { Write(v.r); Write(v.g); Write(v.b); Write(v.a); }
    public void Write(NetworkInstanceId v) => WritePackedUInt32(v.Value);
    // Objects travel as their netId (0 for null or unspawned).
    public void Write(NetworkIdentity v) => WritePackedUInt32(v != null ? v.netId.Value : 0);
    public void Write(GameObject v) => Write(v != null ? v.GetComponent<NetworkIdentity>() : null);
    public void Write(Transform v) => Write(v != null ? v.gameObject : null);
    // The engine's packed form: one byte up to 240, else 2, 3, 4 or 5 bytes.
    public void WritePackedUInt32(uint value)
    {
        if (value <= 240) Write((byte)value);
        else if (value <= 2287) { Write((byte)((value - 240) / 256 + 241)); Write((byte)((value - 240) % 256)); }
        else if (value <= 67823) { Write((byte)249); Write((byte)((value - 2288) / 256)); Write((byte)((value - 2288) % 256)); }
        else if (value <= 16777215) { Write((byte)250); Write((byte)value); Write((byte)(value >> 8)); Write((byte)(value >> 16)); }
        else { Write((byte)251); Write(value); }
    }
}

public class NetworkReader
{
    readonly BinaryReader r;
    public NetworkReader(byte[] buffer) { r = new BinaryReader(new MemoryStream(buffer)); }
    public NetworkReader(NetworkWriter writer) : this(writer.ToArray()) { }
    public uint Position => (uint)r.BaseStream.Position;
    public void SeekZero() => r.BaseStream.Position = 0;
    public byte ReadByte() => r.ReadByte();
    public bool ReadBoolean() => r.ReadByte() != 0;
    public short ReadInt16() => r.ReadInt16();
    public ushort ReadUInt16() => r.ReadUInt16();
    public int ReadInt32() => r.ReadInt32();
    public uint ReadUInt32() => r.ReadUInt32();
    public long ReadInt64() => r.ReadInt64();
    public ulong ReadUInt64() => r.ReadUInt64();
    public float ReadSingle() => r.ReadSingle();
    public double ReadDouble() => r.ReadDouble();
    public string ReadString() => Encoding.UTF8.GetString(r.ReadBytes(ReadUInt16()));
    public Vector2 ReadVector2() => new(ReadSingle(), ReadSingle());
    public Vector3 ReadVector3() => new(ReadSingle(), ReadSingle(), ReadSingle());
    public Vector4 ReadVector4() => new(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
    public Quaternion ReadQuaternion() => new(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
    public Color ReadColor() => new(ReadSingle(), ReadSingle(), ReadSingle(), ReadSingle());
    public NetworkInstanceId ReadNetworkId() => new(ReadPackedUInt32());
    public GameObject ReadGameObject() => NetworkServer.FindLocalObject(ReadNetworkId());
    public NetworkIdentity ReadNetworkIdentity() { GameObject go = ReadGameObject(); return go != null ? go.GetComponent<NetworkIdentity>() : null; }
    public Transform ReadTransform() { GameObject go = ReadGameObject(); return go != null ? go.transform : null; }
    public uint ReadPackedUInt32()
    {
        byte a0 = ReadByte();
        if (a0 < 241) return a0;
        byte a1 = ReadByte();
        if (a0 <= 248) return (uint)(240 + 256 * (a0 - 241) + a1);
        byte a2 = ReadByte();
        if (a0 == 249) return (uint)(2288 + 256 * a1 + a2);
        byte a3 = ReadByte();
        return a0 == 250 ? (uint)(a1 | a2 << 8 | a3 << 16) : (uint)(a1 | a2 << 8 | a3 << 16 | ReadByte() << 24);
    }
}

public static class NetworkCRC
{
    public static Dictionary<string, int> scriptCRCCheck { get; } = new();
    public static void RegisterBehaviour(string name, int channel) => scriptCRCCheck[name] = channel;
}

// A list whose every change calls Callback, as the engine's SyncList does on the host.
public abstract class SyncList<T> : IList<T>
{
    public enum Operation { OP_ADD, OP_CLEAR, OP_INSERT, OP_REMOVE, OP_REMOVEAT, OP_SET, OP_DIRTY }
    public delegate void SyncListChanged(Operation op, int itemIndex);
    readonly List<T> items = new();
    public SyncListChanged Callback;
    /// <summary>
    /// SerializeItem and DeserializeItem are never called by this list, which sends nothing; UNet's
    /// SyncList uses them to send each change to clients.
    /// </summary>
    protected abstract void SerializeItem(NetworkWriter writer, T item);
    protected abstract T DeserializeItem(NetworkReader reader);
    void Changed(Operation op, int index) => Callback?.Invoke(op, index);
    public int Count => items.Count;
    public bool IsReadOnly => false;
    public T this[int i] { get => items[i]; set { bool changed = !EqualityComparer<T>.Default.Equals(items[i], value); items[i] = value; if (changed) Changed(Operation.OP_SET, i); } }
    public void Add(T item) { items.Add(item); Changed(Operation.OP_ADD, items.Count - 1); }
    public void Insert(int index, T item) { items.Insert(index, item); Changed(Operation.OP_INSERT, index); }
    public bool Remove(T item) { int i = items.IndexOf(item); if (i >= 0) { items.RemoveAt(i); Changed(Operation.OP_REMOVE, i); } return i >= 0; }
    public void RemoveAt(int index) { items.RemoveAt(index); Changed(Operation.OP_REMOVEAT, index); }
    public void Clear() { items.Clear(); Changed(Operation.OP_CLEAR, 0); }
    public void Dirty(int index) => Changed(Operation.OP_DIRTY, index);
    public bool Contains(T item) => items.Contains(item);
    public int IndexOf(T item) => items.IndexOf(item);
    public void CopyTo(T[] array, int index) => items.CopyTo(array, index);
    public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
}
public class SyncListInt : SyncList<int>
{
    protected override void SerializeItem(NetworkWriter writer, int item) => writer.WritePackedUInt32((uint)item);
    protected override int DeserializeItem(NetworkReader reader) => (int)reader.ReadPackedUInt32();
}

// Triggers reach the Animator on this object (here the local client's is the only one).
public class NetworkAnimator : NetworkBehaviour
{
    public Animator animator;
    public void SetTrigger(string triggerName) => SetTrigger(Animator.StringToHash(triggerName));
    public void SetTrigger(int hash) { if (animator != null) animator.SetTrigger(hash); }
}

public static class NetworkServer
{
    static readonly List<NetworkConnection> conns = new();
    static uint nextId;
    public static bool active { get; internal set; }
    public static bool localClientActive { get; internal set; }
    public static ReadOnlyCollection<NetworkConnection> connections => conns.AsReadOnly();
    public static Dictionary<NetworkInstanceId, NetworkIdentity> objects { get; } = new();
    internal static void AddConnection(NetworkConnection c) => conns.Add(c);
    public static GameObject FindLocalObject(NetworkInstanceId netId) => objects.TryGetValue(netId, out NetworkIdentity i) && i != null ? i.gameObject : null;

    public static void Spawn(GameObject obj) => Spawn(obj, null);
    /// <summary>
    /// The connection's readiness is not checked here; UNet logs an error and returns false when
    /// conn is not ready.
    /// </summary>
    public static bool SpawnWithClientAuthority(GameObject obj, NetworkConnection conn) => Spawn(obj, conn);
    // Gives the object a netId and calls OnStartServer, then (with the local client) OnStartClient and OnStartAuthority.
    static bool Spawn(GameObject obj, NetworkConnection owner)
    {
        NetworkIdentity ni = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
        if (!active || ni == null) { Debug.LogError("SpawnObject for " + obj + ": " + (active ? "it has no NetworkIdentity." : "NetworkServer is not active.")); return false; }
        if (ni.onServer) return true;
        ni.nid = new NetworkInstanceId(++nextId);
        ni.onServer = true;
        if (owner != null) { ni.conn = owner; ni.authority = true; }
        objects[ni.nid] = ni;
        ni.Each(b => b.OnStartServer());
        if (!localClientActive) return true;
        ni.Each(b => b.OnStartClient());
        if (ni.local || owner != null) ni.Each(b => b.OnStartAuthority());
        return true;
    }
    // Spawns the scene's own networked objects (those not made by Instantiate), as the engine does.
    public static bool SpawnObjects()
    {
        if (active) foreach (var ni in Object.FindObjectsOfType<NetworkIdentity>().Where(n => n.gameObject.sceneObject && !n.onServer)) Spawn(ni.gameObject);
        return active;
    }
    /// <summary>
    /// playerControllerId is not checked for reuse here, so a second player with the same id on one
    /// connection is added as well; UNet rejects an id already in use.
    /// </summary>
    public static bool AddPlayerForConnection(NetworkConnection conn, GameObject player, short playerControllerId)
    {
        NetworkIdentity ni = player != null ? player.GetComponent<NetworkIdentity>() : null;
        if (ni == null) { Debug.LogError("AddPlayer: playerGameObject has no NetworkIdentity."); return false; }
        ni.conn = conn;
        ni.playerControllerId = playerControllerId;
        ni.local = conn == ClientScene.readyConnection;
        var pc = new PlayerController { gameObject = player, playerControllerId = playerControllerId, unetView = ni };
        conn.playerControllers.Add(pc);
        if (ni.local) ClientScene.localPlayers.Add(pc);
        Spawn(player, null);
        if (ni.local) ni.Each(b => b.OnStartLocalPlayer());
        return true;
    }
    public static void Destroy(GameObject obj) { UnSpawn(obj); Object.Destroy(obj); }
    public static void UnSpawn(GameObject obj)
    {
        NetworkIdentity ni = obj != null ? obj.GetComponent<NetworkIdentity>() : null;
        if (ni == null) Debug.LogError("NetworkServer.Destroy: " + obj + " has no NetworkIdentity");
        else ni.EngineDestroy();
    }
    public static void Shutdown()
    {
        foreach (var ni in objects.Values.Where(n => n != null)) ni.onServer = ni.authority = false;
        objects.Clear(); conns.Clear();
        active = localClientActive = false;
    }
    public static void Reset() { Shutdown(); nextId = 0; }
}

public class NetworkClient
{
    public static bool active { get; internal set; }
    public static List<NetworkClient> allClients { get; } = new();
    public NetworkConnection connection { get; internal set; }
    public bool isConnected => connection != null && connection.isConnected;
    public NetworkClient() { allClients.Add(this); }
    public void Disconnect() => connection?.Disconnect();
    public void Shutdown() { allClients.Remove(this); active = allClients.Count > 0; }
    public static void ShutdownAll() { allClients.Clear(); active = false; }
}

public static class ClientScene
{
    public static List<PlayerController> localPlayers { get; } = new();
    public static Dictionary<string, GameObject> prefabs { get; } = new();
    public static bool ready => readyConnection != null;
    public static NetworkConnection readyConnection { get; private set; }
    public static Dictionary<NetworkInstanceId, NetworkIdentity> objects => NetworkServer.objects;
    public static GameObject FindLocalObject(NetworkInstanceId netId) => NetworkServer.FindLocalObject(netId);
    /// <summary>
    /// Prefabs are keyed by name here, with no NetworkIdentity check; UNet keys them by their
    /// NetworkIdentity asset id and logs an error for a prefab without one.
    /// </summary>
    public static void RegisterPrefab(GameObject prefab) => prefabs[prefab.name] = prefab;
    /// <summary>
    /// A second call here just replaces readyConnection; UNet logs an error and returns false once
    /// a connection is already ready.
    /// </summary>
    public static bool Ready(NetworkConnection conn)
    {
        if (conn == null || !conn.isConnected) return false;
        readyConnection = conn;
        conn.isReady = true;
        return true;
    }
    public static bool AddPlayer(NetworkConnection readyConn, short playerControllerId)
    {
        if (readyConn == null || !readyConn.isReady) { Debug.LogError("Must call AddPlayer() with a connection the first time to become ready."); return false; }
        // Without an active server here, the request goes nowhere, yet AddPlayer still returns
        // true; UNet sends an add-player message to the server instead of calling
        // OnServerAddPlayer directly.
        if (NetworkServer.active && NetworkManager.singleton != null) NetworkManager.singleton.OnServerAddPlayer(readyConn, playerControllerId);
        return true;
    }
    // Spawned instances are destroyed; scene objects are only unspawned (the next scene load clears them).
    public static void DestroyAllClientObjects()
    {
        foreach (var ni in NetworkServer.objects.Values.Where(n => n != null).ToArray())
            if (ni.gameObject.sceneObject) ni.EngineDestroy(); else Object.Destroy(ni.gameObject);
        localPlayers.Clear();
    }
    internal static void Reset() { localPlayers.Clear(); readyConnection = null; prefabs.Clear(); }
}
