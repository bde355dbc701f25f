/*
 * Easing between two values by a 0..1 time with a named curve.
 */
using UnityEngine;

public static class MathUtils
{
    public enum EaseType
    {
        linear,
        spring,
    }

    public static float ease(float from, float to, float t, EaseType type)
    {
        t = Mathf.Clamp01(t);
        if (type == EaseType.spring)
        {
            // Overshoots the end a little and settles back on it.
            t = (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
        }
        return from + (to - from) * t;
    }
}
