using System;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example scene as the program does, in a fresh profile folder, and types commands into it.
static class Game
{
    public static World world => SystemHolder.instance.world;

    public static void Start(string profile = null)
    {
        EngineHost.Reset();
        SystemHolder.instance = null;
        Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", profile ?? Directory.CreateTempSubdirectory().FullName);
        ExampleScene.Build();
        EngineHost.StartScene();
    }

    public static string Type(string commands)
    {
        var output = new StringWriter();
        ExampleHost.Run(new StringReader(commands.Replace("; ", "\n")), output, false);
        return output.ToString();
    }

    // Runs the example program as a user does: its arguments reach the game after "--".
    public static (int code, string output) Run(string args, string input = "", string profile = null)
    {
        var info = new ProcessStartInfo("dotnet", "exec \"" + typeof(ExampleHost).Assembly.Location + "\" -- " + args)
            { RedirectStandardInput = true, RedirectStandardOutput = true };
        info.Environment["XDG_CONFIG_HOME"] = profile ?? Directory.CreateTempSubdirectory().FullName;
        using var p = Process.Start(info);
        p.StandardInput.Write(input.Replace("; ", "\n"));
        p.StandardInput.Close();
        string output = p.StandardOutput.ReadToEnd();
        p.WaitForExit();
        return (p.ExitCode, output);
    }
}
