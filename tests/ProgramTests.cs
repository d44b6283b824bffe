/*
 * Runs kavman end to end inside a fresh Sandbox. Each test checks what Program.Main prints, the
 * commits pushed to origin.git, files in the work and publish folders, and what pacman lists for
 * galtadex. Every test builds a new Sandbox, which wipes the shared folder. Published gives a test
 * packages already updated to 1.1 and published.
 */
namespace kavman.Tests;

using kavman.Services;
using Xunit;

// Each job through `kavman <command>`, with real git, makepkg, repo-add and pacman.
public class ProgramTests
{
    [Fact]
    public void ListPrintsLocalFoldersAndGaltadexFromPacman()
    {
        var sandbox = Published("alpha", "beta");
        // beta's local PKGBUILD moves to a quoted 2.5, while galtadex keeps the published 1.1.
        sandbox.Local("beta", "\"2.5\"");
        Directory.CreateDirectory(Sandbox.Repo + "/notes");
        // Installing alpha gives list installed exactly one package. The finally block removes it,
        // since pacman's state outlives the sandbox.
        ProcessRunner.Run("pacman", ["-S", "--noconfirm", "alpha"]);
        try
        {
            var local = sandbox.Run("list", "local");
            var all = sandbox.Run("list");
            var installed = sandbox.Run("list", "installed");

            // local shows the folder's 2.5 with its quotes stripped, and all shows galtadex's 1.1.
            // The notes folder has no PKGBUILD and isn't counted.
            Assert.Contains($"{"beta",-30}\t2.5-1", local);
            Assert.Contains("2 packages found.", local);
            Assert.Contains($"{"beta",-30}\t1.1-1", all);
            Assert.Contains("2 packages found.", all);
            Assert.Contains($"{"alpha",-30}\t1.1-1", installed);
            Assert.DoesNotContain("beta", installed);
            Assert.Contains("1 packages found.", installed);
        }
        finally
        {
            ProcessRunner.Run("pacman", ["-R", "--noconfirm", "alpha"]);
        }
    }

    [Fact]
    public void SearchOrdersByVotesAndMarksTrackedPackages()
    {
        // The override makes tool-b count as tracked through the local folder mine.
        var sandbox = new Sandbox("mine:tool-b");
        sandbox.Aur("tool-c", "1.0", 5, "Third tool");
        sandbox.Aur("tool-b", "2.0", 9, "Second", outOfDate: true);
        sandbox.Aur("tool-a", "3.0", 5, "First TOOL");
        sandbox.Aur("other", "1.0", 50, "Unrelated");
        sandbox.Local("mine", "1.0");
        sandbox.Local("tool-c", "1.0");

        var lines = sandbox.Run("search", "tool").Split('\n', StringSplitOptions.RemoveEmptyEntries);

        // other doesn't match "tool", so three lines remain. tool-b leads with 9 votes; tool-a and
        // tool-c tie at 5, with tool-a first.
        Assert.Equal(3, lines.Length);
        Assert.StartsWith("* tool-b ", lines[0]);
        Assert.EndsWith("Second [out-of-date]", lines[0]);
        Assert.StartsWith("  tool-a ", lines[1]);
        Assert.StartsWith("* tool-c ", lines[2]);
        Assert.Contains("No AUR packages found matching 'nothing'", sandbox.Run("search", "nothing"));
    }

    [Fact]
    public void UpdateBuildsPublishesAndCommitsOutdatedPackages()
    {
        // mine follows the AUR's theirs, so it gets 2.0 and is published as theirs. gal has
        // releases, so its newest, 1.1, comes from Galtadex rather than the AUR.
        var sandbox = new Sandbox("mine:theirs");
        sandbox.Local("same", "1.0");
        sandbox.Local("mine", "1.0");
        sandbox.Local("gal", "1.0");
        sandbox.Aur("same", "1.0");
        sandbox.Aur("theirs", "2.0");
        sandbox.Release("gal", "1.0");
        sandbox.Release("gal", "1.1");
        sandbox.Push();

        var output = sandbox.Run("update");

        Assert.Contains("same 1.0-1 is up-to-date", output);
        Assert.DoesNotContain("Updating package same", output);
        var galtadex = Sandbox.Galtadex();
        Assert.Contains("galtadex theirs 2.0-1", galtadex);
        Assert.Contains("galtadex gal 1.1-1", galtadex);
        Assert.Contains("pkgver=2.0", File.ReadAllText(Sandbox.Repo + "/mine/PKGBUILD"));
        Assert.Contains("pkgver=1.1", File.ReadAllText(Sandbox.Repo + "/gal/PKGBUILD"));
        // One commit names both updated packages, and same is left out of it.
        Assert.StartsWith("Update gal, mine\n", Sandbox.Head());
        // A second update finds mine already at 2.0, which shows the new PKGBUILD was committed.
        Assert.Contains("mine 2.0-1 is up-to-date", sandbox.Run("update"));
    }

    [Fact]
    public void UpdateOnePackageCommitsOnlyWhatBuilt()
    {
        var sandbox = new Sandbox();
        sandbox.Local("alpha", "1.0");
        sandbox.Local("broken", "1.0");
        sandbox.Aur("alpha", "1.1");
        // broken's package() runs false, so makepkg fails.
        sandbox.Aur("broken", "1.1", pkgbuild: Sandbox.Pkgbuild("broken", "1.1", "false"));
        sandbox.Push();

        sandbox.Run("update", "alpha");
        Assert.Equal("Update alpha versie 1.0-1 to 1.1-1", Sandbox.Head());
        Assert.Contains("Package nope not found.", sandbox.Run("update", "nope"));

        sandbox.Run("update", "broken");
        // The failed build leaves HEAD and galtadex untouched, so a later update tries broken
        // again.
        Assert.Equal("Update alpha versie 1.0-1 to 1.1-1", Sandbox.Head());
        Assert.DoesNotContain("broken", Sandbox.Galtadex());
        Assert.Contains("Updating package broken to version 1.1-1", sandbox.Run("update", "broken"));
    }

    [Fact]
    public void CheckTellsWhatCanBeUpdatedAndChangesNothing()
    {
        var sandbox = new Sandbox();
        sandbox.Local("same", "1.0");
        sandbox.Local("old", "1.0");
        sandbox.Aur("same", "1.0");
        sandbox.Aur("old", "1.2");
        sandbox.Push();

        var output = sandbox.Run("check");

        Assert.Contains("same 1.0-1 is up-to-date", output);
        Assert.Contains("old can be updated to 1.2-1", output);
        // check neither publishes nor commits: publish stays empty and HEAD is still Start.
        Assert.Empty(Directory.GetFileSystemEntries(Sandbox.Root + "/publish"));
        Assert.Equal("Start", Sandbox.Head());
    }

    [Fact]
    public void AddThenBuildThenPublish()
    {
        var sandbox = new Sandbox();
        sandbox.Aur("fresh", "3.0");
        sandbox.Push();

        sandbox.Run("add", "fresh");
        Assert.Equal("Package fresh toegevoegd", Sandbox.Head());
        Assert.True(File.Exists(Sandbox.Repo + "/fresh/PKGBUILD"));
        Assert.Contains("Package nope not found", sandbox.Run("add", "nope"));

        sandbox.Run("build", "fresh");
        // build leaves the package in the work folder only. publish then puts it into galtadex.
        Assert.True(File.Exists(Sandbox.Root + "/work/fresh/files/fresh-3.0-1-any.pkg.tar.zst"));
        Assert.Empty(Directory.GetFiles(Sandbox.Root + "/publish"));

        sandbox.Run("publish", "fresh");
        Assert.Contains("galtadex fresh 3.0-1", Sandbox.Galtadex());
        Assert.Contains("Package nope not found", sandbox.Run("publish", "nope"));
    }

    [Fact]
    public void RemoveDropsThePackageFromRepositoryAndGaltadex()
    {
        var sandbox = Published("alpha", "beta");

        sandbox.Run("remove", "alpha");

        // remove deletes the folder, commits, and rebuilds galtadex without alpha while keeping
        // beta.
        Assert.False(Directory.Exists(Sandbox.Repo + "/alpha"));
        Assert.Equal("Package alpha verwijderd", Sandbox.Head());
        var galtadex = Sandbox.Galtadex();
        Assert.DoesNotContain("alpha", galtadex);
        Assert.Contains("galtadex beta 1.1-1", galtadex);
    }

    // local packages at 1.0 that `update` brings to the AUR's 1.1 and publishes
    private static Sandbox Published(params string[] names)
    {
        var sandbox = new Sandbox();
        foreach (var name in names)
        {
            sandbox.Local(name, "1.0");
            sandbox.Aur(name, "1.1");
        }
        sandbox.Push();
        // update brings every package from 1.0 to the AUR's 1.1 and publishes them.
        sandbox.Run("update");
        // Refreshing pacman here means a test's first look at galtadex shows the published
        // packages.
        Sandbox.Galtadex();
        return sandbox;
    }
}
