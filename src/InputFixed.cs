using System;
using System.Collections.Generic;
using UnityEngine;

// Key presses as seen by FixedUpdate: update() takes the frame's presses once, so a frame with
// several fixed steps does not see a press twice.
public static class InputFixed
{
    static readonly KeyCode[] keys = (KeyCode[])Enum.GetValues(typeof(KeyCode));
    static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
    static int lastFrame = -1;

    public static void update()
    {
        down.Clear();
        if (Time.frameCount == lastFrame)
            return;
        lastFrame = Time.frameCount;
        foreach (var k in keys)
            if (Input.GetKeyDown(k))
                down.Add(k);
    }

    public static bool GetKeyDown(KeyCode k) => down.Contains(k);
}
