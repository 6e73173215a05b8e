/*
 * Value types shared by the game state: a blittable three-float vector convertible to Unity's
 * Vector3, a Guid-based player id, a flat row-major 2D array, a fixed-seed maze generator over
 * chunks, and assertion and shuffle helpers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds only unmanaged floats, so it can sit inside WorldData, which World.save writes as raw
/// bytes.
/// </summary>
public struct Vec3f : IEquatable<Vec3f>
{
    public float x, y, z;

    public Vec3f(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

    public static implicit operator Vector3(Vec3f v) => new Vector3(v.x, v.y, v.z);
    public static implicit operator Vec3f(Vector3 v) => new Vec3f(v.x, v.y, v.z);

    // All three forms, so a mixed difference is not ambiguous with Vector3's operator.
    public static Vector3 operator -(Vec3f a, Vec3f b) => (Vector3) a - (Vector3) b;
    public static Vector3 operator -(Vec3f a, Vector3 b) => (Vector3) a - b;
    public static Vector3 operator -(Vector3 a, Vec3f b) => a - (Vector3) b;

    /// <summary>
    /// float.Equals, unlike ==, treats NaN as equal to NaN, so a vector holding NaN still equals
    /// itself when used as a key.
    /// </summary>
    public bool Equals(Vec3f o) => x.Equals(o.x) && y.Equals(o.y) && z.Equals(o.z);
    public override bool Equals(object o) => o is Vec3f v && Equals(v);
    public override int GetHashCode() => HashCode.Combine(x, y, z);
}

// A player's id; the default (empty Guid) marks an empty player slot.
public record struct NetUid
{
    public Guid guid;

    public NetUid(Guid guid) { this.guid = guid; }
    /// <summary>
    /// Guid.Parse throws FormatException on text that is not a Guid.
    /// </summary>
    public NetUid(string s) { guid = Guid.Parse(s); }

    public override string ToString() => guid.ToString();
}

public class Array2D<T>
{
    public T[] data;
    public int width, height;

    /// <summary>
    /// Row-major storage: with width 4, cell (1, 2) is data[9]. Only the flat index is
    /// bounds-checked, so x must stay below width.
    /// </summary>
    public Array2D(int width, int height) { this.width = width; this.height = height; data = new T[width * height]; }

    public void set(int x, int y, T v) => data[y * width + x] = v;
    public T get(int x, int y) => data[y * width + x];
}

public enum Direction { Up, Right, Down, Left }

// A maze over a grid of chunks: a random spanning tree, so every chunk is reachable.
public class LevelGeneratorSystem
{
    public int width, height;
    bool[] open; // 4 per chunk, indexed by Direction

    /// <summary>
    /// Offsets in Direction order; Up lowers y and Down raises it.
    /// </summary>
    static readonly int[] dx = { 0, 1, 0, -1 }, dy = { -1, 0, 1, 0 };

    /// <summary>
    /// Depth-first backtracking from chunk 0: the chunk on top of the stack opens a wall to a
    /// random unvisited neighbour and pushes it, and pops when it has no such neighbour left. A
    /// chunk is marked seen as it is pushed, so it enters the stack once, and the maze ends with w
    /// × h − 1 passages. The fixed seed gives the same maze for the same size. Both sizes must be
    /// at least 1, since chunk 0 is marked first.
    /// </summary>
    public void generate(int w, int h)
    {
        width = w;
        height = h;
        open = new bool[w * h * 4];
        var seen = new bool[w * h];
        var stack = new Stack<int>();
        var rng = new System.Random(4321);
        var options = new List<int>();
        stack.Push(0);
        seen[0] = true;
        while (stack.Count > 0)
        {
            int c = stack.Peek(), x = c % w, y = c / w;
            options.Clear();
            for (int d = 0; d < 4; ++d)
            {
                int nx = x + dx[d], ny = y + dy[d];
                if (nx >= 0 && ny >= 0 && nx < w && ny < h && !seen[ny * w + nx])
                    options.Add(d);
            }
            if (options.Count == 0)
            {
                stack.Pop();
                continue;
            }
            // Example: with w = 3 and c = 4 (x 1, y 1), Right gives n = 5, and the two lines below
            // set open[17] and open[23].
            int dir = options[rng.Next(options.Count)], n = (y + dy[dir]) * w + x + dx[dir];
            open[c * 4 + dir] = true;
            // (dir + 2) % 4 is the opposite side, Up with Down and Right with Left, so the passage
            // is open from both chunks.
            open[n * 4 + (dir + 2) % 4] = true;
            seen[n] = true;
            stack.Push(n);
        }
    }

    /// <summary>
    /// Valid only after generate has run, and only for x and y inside the grid.
    /// </summary>
    public bool getOpen(int x, int y, Direction dir) => open[(y * width + x) * 4 + (int) dir];
}

public static class SUtil
{
    /// <summary>
    /// In this code it is checked in every build, the same as ReleaseAssert.
    /// </summary>
    public static void DebugAssert(bool condition, string msg = "") => ReleaseAssert(condition, msg);

    // Logs as an error (the fatal handler ends the process) and throws so the caller stops here.
    public static void ReleaseAssert(bool condition, string msg = "")
    {
        if (condition)
            return;
        Debug.LogError("Assertion failed: " + msg);
        throw new Exception("Assertion failed: " + msg);
    }

    /// <summary>
    /// The failure message shows both values through their ToString.
    /// </summary>
    public static void ReleaseAssertEqual<T>(T a, T b) => ReleaseAssert(EqualityComparer<T>.Default.Equals(a, b), $"{a} != {b}");

    /// <summary>
    /// Fisher–Yates shuffle: position i swaps with a random j in [0, i], so with a uniform rng
    /// every order is equally likely.
    /// </summary>
    public static void shuffle<T>(List<T> list, System.Random rng)
    {
        for (int i = list.Count - 1; i > 0; --i)
        {
            int j = rng.Next(i + 1);
            (list[i], list[j]) = (list[j], list[i]);
        }
    }
}
