using System;

// Ends the process with an exit code (the game called the OS for this).
public static class NativeFuncs
{
    public static IntPtr GetCurrentProcess() => new IntPtr(-1);

    public static void TerminateProcess(IntPtr process, int exitCode)
    {
        Console.Out.Flush();
        Console.Error.Flush();
        Environment.Exit(exitCode);
    }
}
