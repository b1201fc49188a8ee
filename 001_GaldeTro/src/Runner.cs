using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Count-down clocks on Time.time. SetClock starts one and returns its index.
/// </summary>
public static class Runner
{
    private static List<float> ends = new List<float>();

    public static int SetClock(float seconds)
    {
        ends.Add(Time.time + seconds);
        return ends.Count - 1;
    }

    /// <summary>
    /// Seconds left on the clock, never below 0.
    /// </summary>
    public static float GetClock(int index)
    {
        return Mathf.Max(ends[index] - Time.time, 0f);
    }

    public static bool ClockFinish(int index)
    {
        return GetClock(index) <= 0f;
    }
}
