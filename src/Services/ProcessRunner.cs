namespace kavman.Services;

using System.Diagnostics;

/// <summary>
/// Runs the external programs (git, sudo, makepkg, repo-add, pacman) for the services.
/// </summary>
public static class ProcessRunner
{
    /// <summary>
    /// Runs <paramref name="program"/> in <paramref name="folder"/> and waits for it. Its output goes
    /// to the console unless <paramref name="readOutput"/> asks for it.
    /// </summary>
    /// <returns>exit code and the output read</returns>
    public static (int ExitCode, string Output) Run(string program, IEnumerable<string> arguments, string folder = "", bool readOutput = false)
    {
        var info = new ProcessStartInfo(program, arguments) { WorkingDirectory = folder, RedirectStandardOutput = readOutput };
        using var process = Process.Start(info)!;
        var output = readOutput ? process.StandardOutput.ReadToEnd() : "";
        process.WaitForExit();
        return (process.ExitCode, output);
    }
}
