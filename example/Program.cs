/*
 * Reads one command per line and drives the engine in its place: frames advances EngineHost.Frame
 * a number of times, key and click press keys, axis and aim set input axes, ui and scene print the
 * UI tree or object paths with positions, and quit ends. Blank lines and lines starting with # are
 * skipped, unknown commands are reported, and the output is flushed after each command. Program
 * builds the example scene, starts it, and runs this loop on the console in real time.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UIElements;

// Stand-in for the engine host: reads the commands listed in README.md and plays the engine's part: frames, input, what the screen shows.
public static class ExampleHost
{
    /// <summary>
    /// Two decimals with the invariant culture; the third section formats values that round to
    /// zero, so -0.001 prints as 0.00 rather than -0.00.
    /// </summary>
    static string F(float v) => v.ToString("0.00;-0.00;0.00", CultureInfo.InvariantCulture);
    static string F(Vector3 v) => $"({F(v.x)}, {F(v.y)}, {F(v.z)})";

    public static void Run(TextReader input, TextWriter output, bool realTime)
    {
        // mouseX and mouseY remember the last values an axis command gave, so they can be restored
        // after an aim.
        float mouseX = 0, mouseY = 0;
        bool aimed = false;
        var clock = Stopwatch.StartNew();
        string line;
        while ((line = input.ReadLine()) != null)
        {
            string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (a.Length == 0 || a[0].StartsWith("#"))
                continue;
            float Arg(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
            switch (a[0])
            {
                case "frames":
                    // After the first frame following an aim, Mouse X and Mouse Y go back to the
                    // values from the last axis command, so the aim turn is applied for exactly
                    // one frame.
                    for (int i = int.Parse(a[1]); i > 0; --i)
                    {
                        EngineHost.Frame();
                        if (aimed)
                        {
                            Input.SetAxis("Mouse X", mouseX);
                            Input.SetAxis("Mouse Y", mouseY);
                            aimed = false;
                        }
                        if (realTime)
                        {
                            // Each frame is padded to about 16 ms (1000 / 60 in integer math), and
                            // a slower frame does not sleep. The clock restarts after the sleep,
                            // so time spent reading commands counts against the next frame.
                            long wait = 1000 / 60 - clock.ElapsedMilliseconds;
                            if (wait > 0)
                                Thread.Sleep((int) wait);
                            clock.Restart();
                        }
                    }
                    break;
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(a[1]));
                    break;
                case "click":
                    // click N presses the button N places after Mouse0; click 1 gives Mouse1.
                    Input.PressKey(KeyCode.Mouse0 + int.Parse(a[1]));
                    break;
                case "axis":
                    // The axis name is every word between the command and the last token, so a
                    // name with a space such as Mouse X works; the last token is the value.
                    string name = string.Join(' ', a[1..^1]);
                    float v = Arg(a.Length - 1);
                    if (name == "Mouse X") mouseX = v;
                    if (name == "Mouse Y") mouseY = v;
                    Input.SetAxis(name, v);
                    break;
                case "aim":
                    // FirstPersonController turns yaw by Mouse X and pitch by -Mouse Y degrees
                    Transform player = SystemHolder.instance.playerObject.transform, cam = SystemHolder.instance.playerObject.cameraTransform;
                    // Direction from the camera to the point x y z. Mouse X and Mouse Y become the
                    // signed shortest turn from the current angles, and DeltaAngle handles wrap:
                    // current yaw 350 and target 10 gives 20. Looking level at a point 1 up and 1
                    // ahead gives pitch -45 and Mouse Y 45, and the controller's new pitch is 0 -
                    // 45 = -45.
                    Vector3 d = new Vector3(Arg(1), Arg(2), Arg(3)) - cam.position;
                    float yaw = Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg;
                    float pitch = -Mathf.Atan2(d.y, new Vector3(d.x, 0, d.z).magnitude) * Mathf.Rad2Deg;
                    Input.SetAxis("Mouse X", Mathf.DeltaAngle(player.eulerAngles.y, yaw));
                    Input.SetAxis("Mouse Y", -Mathf.DeltaAngle(cam.localEulerAngles.x, pitch));
                    aimed = true;
                    break;
                case "ui":
                    // Prints the tree of the UIDocument on the first ScreenUIHolder found.
                    Print(UnityEngine.Object.FindObjectOfType<ScreenUIHolder>().GetComponent<UIDocument>().rootVisualElement, "", output);
                    break;
                case "scene":
                    // Each transform is printed as its slash-joined path from the root plus its
                    // world position; an optional second word keeps only paths containing it.
                    foreach (var t in UnityEngine.Object.FindObjectsOfType<Transform>())
                    {
                        string path = t.name;
                        for (var p = t.parent; p != null; p = p.parent)
                            path = p.name + "/" + path;
                        if (a.Length > 1 && !path.Contains(a[1]))
                            continue;
                        output.WriteLine(path + " " + F(t.position));
                    }
                    break;
                case "quit":
                    EngineHost.Quit();
                    return;
                default:
                    output.WriteLine("unknown command: " + line);
                    break;
            }
            output.Flush();
        }
        // Reaching the end of the input quits the engine the same way the quit command does.
        EngineHost.Quit();
    }

    /// <summary>
    /// One element per line, indented two spaces per depth: its name or, if unnamed, its type name,
    /// a Label's text after a colon, and its classes in brackets, then its children in order.
    /// </summary>
    static void Print(VisualElement e, string indent, TextWriter output)
    {
        string classes = string.Join(' ', e.GetClasses());
        output.WriteLine(indent + (string.IsNullOrEmpty(e.name) ? e.GetType().Name : e.name) + (e is Label l ? ": " + l.text : "") + (classes == "" ? "" : " [" + classes + "]"));
        for (int i = 0; i < e.childCount; ++i)
            Print(e[i], indent + "  ", output);
    }
}

public static class Program
{
    public static void Main()
    {
        // The scene is built before StartScene, and ExampleScene.Build builds the prefabs first.
        ExampleScene.Build();
        EngineHost.StartScene();
        ExampleHost.Run(Console.In, Console.Out, true);
    }
}
