using UnityEngine;

/// <summary>
/// Counts time toward an interval; the count goes back to zero on reset.
/// </summary>
public class Timer
{
    public float Interval;
    private float elapsed;

    public Timer(float interval)
    {
        Interval = interval;
    }

    public void ResetTimer()
    {
        elapsed = 0f;
    }

    public void UpdateTimer(float time)
    {
        elapsed += time;
    }

    public bool HasTimePassed()
    {
        return elapsed >= Interval;
    }

    /// <summary>
    /// Adds this frame's time; with reset, a passed interval starts over.
    /// </summary>
    public bool UpdateAndCheckTimer(bool reset)
    {
        UpdateTimer(Time.deltaTime);
        bool passed = HasTimePassed();
        if (passed && reset) ResetTimer();
        return passed;
    }
}
