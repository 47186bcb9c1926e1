/*
 * Stateless extension helpers: running an action per item, random shuffles driven by Unity's
 * Random, wrapping and clamping an angle, and projecting a point onto a segment as a 0 to 1
 * fraction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

// Small helpers shared by the game's scripts.
public static class Extensions
{
    public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
    {
        foreach (T item in source)
        {
            action(item);
        }
    }

    public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
    {
        T[] items = source.ToArray();
        // Fisher-Yates shuffle: each position from the end swaps with a random index at or below
        // it. The int overload of Random.Range excludes its upper bound, hence i + 1.
        for (int i = items.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T swap = items[i];
            items[i] = items[j];
            items[j] = swap;
        }
        return items;
    }

    public static Queue<T> Shuffle<T>(this Queue<T> queue)
    {
        T[] items = ((IEnumerable<T>)queue).Shuffle().ToArray();
        queue.Clear();
        foreach (T item in items)
        {
            queue.Enqueue(item);
        }
        return queue;
    }

    public static float ClampAngle(this float angle, float min, float max)
    {
        // The remainder keeps the sign, so 350 becomes -10 and -350 becomes 10 before clamping;
        // with limits -30 to 30 both pass unchanged.
        angle %= 360f;
        if (angle > 180f)
        {
            angle -= 360f;
        }
        else if (angle < -180f)
        {
            angle += 360f;
        }
        return Mathf.Clamp(angle, min, max);
    }

    public static float InverseLerp(this Vector3 a, Vector3 b, Vector3 value)
    {
        Vector3 ab = b - a;
        float lengthSquared = Vector3.Dot(ab, ab);
        // A zero-length segment has no direction to project onto, so any point maps to 0.
        if (lengthSquared == 0)
        {
            return 0;
        }
        return Mathf.Clamp01(Vector3.Dot(value - a, ab) / lengthSquared);
    }

    public static int RandomSign()
    {
        return Random.Range(0, 2) == 0 ? -1 : 1;
    }
}
