// Stand-in for the engine's UnityEngine.SceneManagement. A scene is a builder the host registers by name. LoadScene
// runs at once when called outside a frame and at the end of the current frame when called inside one: it destroys
// every scene object not kept with DontDestroyOnLoad (prefabs survive), makes the scene active, runs its builder,
// spawns its networked objects if a server runs, then raises activeSceneChanged and sceneLoaded.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.Networking;
namespace UnityEngine.SceneManagement;

public enum LoadSceneMode { Single, Additive }

public struct Scene
{
    internal string sceneName;
    internal int index;
    public string name => sceneName;
    public int buildIndex => index;
    public bool isLoaded => sceneName != null;
    public bool IsValid() => sceneName != null;
    public GameObject[] GetRootGameObjects() { string n = sceneName; return Engine.objects.Where(g => !g.prefab && g.transform.parent == null && g.scene.sceneName == n).ToArray(); }
    public static bool operator ==(Scene a, Scene b) => a.sceneName == b.sceneName && a.index == b.index;
    public static bool operator !=(Scene a, Scene b) => !(a == b);
    public override bool Equals(object o) => o is Scene s && s == this;
    public override int GetHashCode() => index;
}

public static class SceneManager
{
    static readonly List<string> names = new();
    static readonly Dictionary<string, System.Action> builders = new();
    static readonly List<(string name, LoadSceneMode mode, System.Action then)> pending = new();
    internal static Scene active = new() { index = -1 };
    public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
    public static event UnityAction<Scene, Scene> activeSceneChanged;

    /// <summary>Host-facing: builder lays out the objects of the scene called name when it is loaded.</summary>
    public static void RegisterScene(string name, System.Action builder)
    {
        if (!names.Contains(name)) names.Add(name);
        builders[name] = builder;
    }
    public static Scene GetActiveScene() => active;
    public static void LoadScene(int sceneBuildIndex) => LoadScene(names[sceneBuildIndex]);
    public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode, null);

    internal static void Load(string sceneName, LoadSceneMode mode, System.Action then)
    {
        if (!builders.ContainsKey(sceneName)) Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
        else if (Engine.inStep) pending.Add((sceneName, mode, then));
        else DoLoad(sceneName, mode, then);
    }
    internal static void RunPendingLoad()
    {
        for (; pending.Count > 0; pending.RemoveAt(0)) DoLoad(pending[0].name, pending[0].mode, pending[0].then);
    }
    static void DoLoad(string sceneName, LoadSceneMode mode, System.Action then)
    {
        if (mode == LoadSceneMode.Single)
            foreach (var go in Engine.objects.Where(g => !g.prefab && !g.dontDestroy && g.transform.parent == null).ToArray()) Engine.DestroyNow(go);
        Scene old = active;
        active = new Scene { sceneName = sceneName, index = names.IndexOf(sceneName) };
        Time.levelLoadTime = Time.time;
        bool outer = Engine.inBuilder;
        Engine.inBuilder = true;
        try { Engine.Guard(builders[sceneName]); }
        finally { Engine.inBuilder = outer; }
        NetworkServer.SpawnObjects();
        if (old != active) Engine.Guard(() => activeSceneChanged?.Invoke(old, active));
        Engine.Guard(() => sceneLoaded?.Invoke(active, mode));
        if (then != null) Engine.Guard(then);
    }
    internal static void Reset() { pending.Clear(); active = new Scene { index = -1 }; activeSceneChanged = null; sceneLoaded = null; }
}
