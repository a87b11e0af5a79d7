// Stand-in for the engine's device and platform services: Input and Screen (set by the host), Application, Debug
// (prints), PlayerPrefs (a text file in PlayerPrefs.Folder), Resources (files under Resources/ beside the program,
// and assets the host registers) and TextAsset.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
namespace UnityEngine;

/// <summary>
/// Host-driven versions of the engine's device and platform services: the host sets pointer, touch
/// and screen state. The host must call Input.EndFrame once per frame so that button Down and Up
/// answers last a single frame. Prefs are kept in a text file, and Resources serves registered
/// assets or raw files.
/// </summary>
public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
public struct Touch
{
    public int fingerId { get; set; }
    public Vector2 position { get; set; }
    public Vector2 deltaPosition { get; set; }
    public int tapCount { get; set; }
    public TouchPhase phase { get; set; }
}

public static class Input
{
    static bool[] buttons = new bool[3], lastButtons = new bool[3];
    /// <summary>Set by the host: the pointer's screen position (origin bottom left).</summary>
    public static Vector3 mousePosition { get; set; }
    /// <summary>Set by the host: this frame's touches.</summary>
    public static Touch[] touches { get; set; } = new Touch[0];
    public static int touchCount => touches.Length;
    public static Touch GetTouch(int index) => touches[index];
    /// <summary>Set by the host: holds mouse button 0, 1 or 2 down, or lets it go.</summary>
    public static void SetMouseButton(int button, bool down) => buttons[button] = down;
    public static bool GetMouseButton(int button) => buttons[button];
    public static bool GetMouseButtonDown(int button) => buttons[button] && !lastButtons[button];
    public static bool GetMouseButtonUp(int button) => !buttons[button] && lastButtons[button];
    internal static void EndFrame() => lastButtons = (bool[])buttons.Clone();
    internal static void Reset() { buttons = new bool[3]; lastButtons = new bool[3]; touches = new Touch[0]; mousePosition = Vector3.zero; }
}

public static class Screen
{
    /// <summary>Set by the host (default 1920x1080).</summary>
    public static int width { get; set; } = 1920;
    public static int height { get; set; } = 1080;
    public static bool fullScreen { get; set; } = true;
    /// <summary>
    /// Width, height and fullScreen change at once here, whereas the engine applies a resolution
    /// change only after the current frame ends.
    /// </summary>
    public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; fullScreen = fullscreen; }
    internal static void Reset() => SetResolution(1920, 1080, true);
}

public static class Application
{
    /// <summary>
    /// Always true here, whereas the engine reports false in the Editor outside Play mode.
    /// </summary>
    public static bool isPlaying => true;
    public static int targetFrameRate { get; set; } = -1;
    /// <summary>
    /// Gives the prefs folder here, whereas the engine gives a per-platform user data folder.
    /// </summary>
    public static string persistentDataPath => PlayerPrefs.Folder;
    public static event System.Action quitting;
    /// <summary>Sends OnApplicationQuit to the live behaviours and raises quitting; the host ends the program.</summary>
    public static void Quit()
    {
        foreach (var mb in Object.FindObjectsOfType<MonoBehaviour>()) Engine.Call(mb, "OnApplicationQuit");
        quitting?.Invoke();
    }
}

public static class Debug
{
    public static void Log(object message) => Console.Out.WriteLine(message);
    public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
    public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
    public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    public static void Assert(bool condition, object message = null) { if (!condition) LogError("Assertion failed " + message); }
}

// One line per key: key, type (i, f or s) and value, tab-separated, key and value URI-escaped. Every Set writes the file.
public static class PlayerPrefs
{
    /// <summary>The folder of the prefs file (default: the current directory).</summary>
    public static string Folder = Environment.CurrentDirectory;
    static string FilePath => Path.Combine(Folder, "PlayerPrefs.txt");
    static Dictionary<string, (char type, string value)> Load() => !File.Exists(FilePath) ? new() : File.ReadAllLines(FilePath).Select(l => l.Split('\t'))
        .Where(p => p.Length == 3 && p[1].Length == 1).ToDictionary(p => Uri.UnescapeDataString(p[0]), p => (p[1][0], Uri.UnescapeDataString(p[2])));
    static void Write(Dictionary<string, (char type, string value)> d)
    {
        Directory.CreateDirectory(Folder);
        File.WriteAllLines(FilePath, d.Select(kv => Uri.EscapeDataString(kv.Key) + "\t" + kv.Value.type + "\t" + Uri.EscapeDataString(kv.Value.value)));
    }
    static void Set(string key, char type, string value) { var d = Load(); d[key] = (type, value); Write(d); }
    static string Get(string key, char type) => Load().TryGetValue(key, out var v) && v.type == type ? v.value : null;

    public static void SetInt(string key, int value) => Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
    public static void SetFloat(string key, float value) => Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
    public static void SetString(string key, string value) => Set(key, 's', value ?? "");
    public static int GetInt(string key, int defaultValue = 0) => Get(key, 'i') is string v ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
    public static float GetFloat(string key, float defaultValue = 0f) => Get(key, 'f') is string v ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
    public static string GetString(string key, string defaultValue = "") => Get(key, 's') ?? defaultValue;
    public static bool HasKey(string key) => Load().ContainsKey(key);
    public static void DeleteKey(string key) { var d = Load(); if (d.Remove(key)) Write(d); }
    public static void DeleteAll() { if (File.Exists(FilePath)) File.Delete(FilePath); }
    public static void Save() => Write(Load());
}

public class TextAsset : Object
{
    readonly byte[] data;
    public TextAsset() : this("") { }
    public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text); }
    internal TextAsset(byte[] bytes) { data = bytes; }
    public string text => Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
    public byte[] bytes => (byte[])data.Clone();
    public override string ToString() => text;
}

public static class Resources
{
    static readonly Dictionary<string, Object> registered = new();
    static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");
    static string Norm(string path) => path.Replace('\\', '/').Trim('/');
    /// <summary>Host-facing: Load(path) answers asset (sprites, textures, prefabs, ...).</summary>
    public static void Register(string path, Object asset) => registered[Norm(path)] = asset;
    internal static void Reset() => registered.Clear();

    public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    public static Object Load(string path) => Load(path, typeof(Object));
    // A registered asset of that type, else a TextAsset from the file path.* under Resources/.
    public static Object Load(string path, Type type)
    {
        path = Norm(path);
        if (registered.TryGetValue(path, out Object o) && o != null && type.IsInstanceOfType(o)) return o;
        string dir = Path.GetDirectoryName(Path.Combine(Root, path)), file = Path.GetFileName(path);
        // Files on disk come back only as TextAsset, so a request for another type, such as a
        // texture, gets null unless the host registered it, whereas the engine imports such files
        // as their own asset types.
        string found = type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir) ? Directory.GetFiles(dir, file + ".*").OrderBy(f => f).FirstOrDefault() : null;
        return found == null ? null : new TextAsset(File.ReadAllBytes(found)) { name = file };
    }
    public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
    public static Object[] LoadAll(string path, Type type)
    {
        path = Norm(path);
        var list = registered.Where(kv => kv.Value != null && type.IsInstanceOfType(kv.Value) && (path.Length == 0 || kv.Key == path || kv.Key.StartsWith(path + "/")))
            .OrderBy(kv => kv.Key).Select(kv => kv.Value).ToList();
        string dir = Path.Combine(Root, path);
        if (type.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
            list.AddRange(Directory.GetFiles(dir, "*", SearchOption.AllDirectories).OrderBy(f => f).Select(f => new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) }));
        return list.ToArray();
    }
}
