/*
 * Runs pacman to list the galtadex repository, refresh its databases, or upgrade the system
 * without prompting.
 */
namespace kavman.Services;

using kavman.Models;

/// <summary>
/// Runs pacman for the galtadex repository.
/// </summary>
public class PacmanService : IPacmanService
{
    public List<Package> GetGaltadex()
    {
        // galtadex name version-release [installed]
        return ProcessRunner.Run("pacman", ["-Sl", "galtadex"], readOutput: true).Output
            .Split('\n', StringSplitOptions.RemoveEmptyEntries)
            .Select(line =>
            {
                var parts = line.Split(' ');
                // The last dash splits the version field, so 1.1-1 gives version 1.1 and release
                // 1.
                var dash = parts[2].LastIndexOf('-');
                // pacman -Sl marks installed packages with "[installed", sometimes followed by a
                // version.
                return new Package { Name = parts[1], Version = parts[2][..dash], Release = parts[2][(dash + 1)..], Installed = line.Contains("[installed") };
            })
            .ToList();
    }

    public void UpdateRepository()
    {
        ProcessRunner.Run("sudo", ["pacman", "-Sy"]);
    }

    public void UpdateSoftware()
    {
        ProcessRunner.Run("sudo", ["pacman", "-Syu", "--noconfirm"]);
    }
}
