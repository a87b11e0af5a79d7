// Stand-in for the audio toolkit (AudioController, AudioObject, PoolableReference<T>): plays nothing, but each
// AudioObject keeps its audio ID, volume and paused state, and the current music playlist is recorded.
using System.Collections.Generic;

public class AudioObject : UnityEngine.Object
{
    bool paused;
    public string audioID { get; internal set; }
    public float volume { get; set; }
    public float delay { get; internal set; }
    public float startTime { get; internal set; }
    public void Pause() { paused = true; }
    public void Unpause() { paused = false; }
    public bool IsPaused(bool returnTrueIfStillFadingOut = true) { return paused && !destroyed; }
    public bool IsPlaying() { return !paused && !destroyed; }
    // A stopped object goes back to the pool: references to it answer null from then on.
    public void Stop() { DestroyImmediate(this); }
}

public static class AudioController
{
    /// <summary>Every AudioObject played so far.</summary>
    public static List<AudioObject> Played { get; } = new List<AudioObject>();
    public static string currentPlaylist { get; private set; }
    public static AudioObject Play(string audioID) { return Play(audioID, 1f); }
    public static AudioObject Play(string audioID, float volume, float delay = 0f, float startTime = 0f)
    {
        var a = new AudioObject { audioID = audioID, volume = volume, delay = delay, startTime = startTime, name = audioID };
        Played.Add(a);
        return a;
    }
    public static void PlayMusicPlaylist(string playlistName) { currentPlaylist = playlistName; }
}

// A reference that answers null once its object was destroyed (returned to the pool).
public class PoolableReference<T> where T : UnityEngine.Object
{
    readonly T obj;
    public PoolableReference(T component) { obj = component; }
    public T Get() { return obj != null ? obj : null; }
}
