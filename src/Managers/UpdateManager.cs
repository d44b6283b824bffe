/*
 * Checks packages in the local repository for newer versions and updates them. Evaluate prefers
 * the latest release from IGaltadexService, compared with "v" plus Version, and falls back to the
 * AUR version compared with Version-Release. Each outdated package goes through UpdatePackage: a
 * fresh workspace, a package build, a database build, publishing, and copying its scripts back.
 * Successful updates are then committed together. UpdatePackages refreshes pacman first and
 * updates the installed software last; the single-package update and CheckPackages do neither.
 */
namespace kavman.Managers;

using System;
using System.Collections.Generic;
using System.Linq;
using kavman.Models;
using kavman.Services;
using PowerArgs;
using Serilog;

public interface IUpdateManager
{
    void UpdatePackages();
    void UpdatePackage(string package);
}

public class UpdateManager : IUpdateManager, ICheckManager
{
    private readonly Serilog.Core.Logger logger;
    private readonly IFolderService folderService;
    private readonly IAurService aurService;
    private readonly IGaltadexService galtadexService;
    private readonly IBuildService buildService;
    private readonly IPacmanService pacmanService;
    private readonly IGitService gitService;
    private readonly ISettingsService settings;

    public UpdateManager(Serilog.Core.Logger logger, IFolderService folderService, IAurService aurService, IGaltadexService galtadexService, IBuildService buildService, IPacmanService pacmanService, IGitService gitService, ISettingsService settings)
    {
        this.logger = logger;
        this.folderService = folderService;
        this.aurService = aurService;
        this.galtadexService = galtadexService;
        this.buildService = buildService;
        this.pacmanService = pacmanService;
        this.gitService = gitService;
        this.settings = settings;
    }

    public void UpdatePackage(string package)
    {
        package = package.TrimEnd('/');

        // The match is exact and case-sensitive; SingleOrDefault throws if the name appears twice.
        var item = folderService.GetRepository().SingleOrDefault(p => p.Name.Equals(package));
        if (item is null)
        {
            logger.Error("Package " + package + " not found.");
            return;
        }
        // A single package uses its own AUR lookup rather than the batch call.
        var (latestVersion, oldVersion, isUpToDate) = Evaluate(item, aurService.GetVersion(item));
        if (isUpToDate)
        {
            Console.WriteLine(item.Name + " " + latestVersion + " is up-to-date");
            return;
        }
        // Commits only when the whole build chain succeeded; on failure, git is left untouched.
        if (UpdatePackage(item, latestVersion))
            CommitUpdates([new UpdatedPackage(item.Name, oldVersion, latestVersion)]);
    }

    public void UpdatePackages()
    {
        pacmanService.UpdateRepository();
        var items = folderService.GetRepository();
        // One batch request covers every package; names missing from the AUR are absent from the
        // map and become "N/A".
        var versions = aurService.GetVersions(items);

        var updated = new List<UpdatedPackage>();

        // Processes packages in name order; a package that fails is left out of the commit, and
        // the loop goes on.
        foreach (var item in items.OrderBy(p => p.Name))
        {
            var (latestVersion, oldVersion, isUpToDate) = Evaluate(item, AurVersion(versions, item));

            if (isUpToDate)
            {
                Console.WriteLine(item.Name + " " + latestVersion + " is up-to-date");
                continue;
            }
            if (UpdatePackage(item, latestVersion))
                updated.Add(new UpdatedPackage(item.Name, oldVersion, latestVersion));
        }

        // One commit covers every successful update; with none, CommitUpdates returns without
        // calling git.
        CommitUpdates(updated);

        pacmanService.UpdateSoftware();
    }

    public void CheckPackages()
    {
        // Only reports; nothing is built, published or committed.
        var items = folderService.GetRepository();
        var versions = aurService.GetVersions(items);
        foreach (var item in items.OrderBy(p => p.Name))
        {
            var (latestVersion, _, isUpToDate) = Evaluate(item, AurVersion(versions, item));
            Console.WriteLine(item.Name + (isUpToDate ? " " + latestVersion + " is up-to-date" : " can be updated to " + latestVersion));
        }
    }

    // The AUR batch is keyed by AUR name.
    private string AurVersion(IDictionary<string, string> versions, Package package)
    {
        // Uses the override name if there is one, else the local name; e.g. local "foo" mapped to
        // "foo-bin" reads versions["foo-bin"]. "N/A" has no hyphen, so it can never equal
        // Version-Release, and the package counts as outdated unless a release decides.
        return versions.TryGetValue(settings.AurNameOverrides.GetValueOrDefault(package.Name, package.Name), out var v) ? v : "N/A";
    }

    // Returns (latestVersion, oldVersion, isUpToDate).
    private (string latestVersion, string oldVersion, bool isUpToDate) Evaluate(Package package, string aurVersion)
    {
        // use latest release
        string? version = galtadexService.GetLatestRelease(package.Name);
        // A release takes precedence and the AUR version is ignored. E.g. Version 1.2 with release
        // "v1.2" is up to date, while "v1.3" gives old "v1.2" and new "v1.3".
        if (!string.IsNullOrEmpty(version))
        {
            var oldReleaseVersion = "v" + package.Version;
            return (version, oldReleaseVersion, version.Equals(oldReleaseVersion));
        }
        // use aur
        var oldVersion = package.Version + "-" + package.Release;
        // E.g. Version 1.2 and Release 3 give "1.2-3", which must equal the AUR string exactly.
        return (aurVersion, oldVersion, oldVersion.Equals(aurVersion));
    }

    private void CommitUpdates(List<UpdatedPackage> updated)
    {
        if (updated.Count == 0)
            return;

        string message;
        // One package gives a one-line message. Several give a line of names, a blank line, then
        // one detail line per package.
        if (updated.Count == 1)
        {
            var u = updated[0];
            message = $"Update {u.Name} versie {u.OldVersion} to {u.NewVersion}";
        }
        else
        {
            var names = string.Join(", ", updated.Select(u => u.Name));
            var details = string.Join("\n", updated.Select(u => $"{u.Name} versie {u.OldVersion} naar {u.NewVersion}"));
            message = $"Update {names}\n\n{details}";
        }

        // The staged paths are the package names, relative to BaseFolder.
        gitService.CommitAndPush(settings.BaseFolder, updated.Select(u => u.Name), message);
    }

    /// <summary>
    /// Holds the name and the two version strings from Evaluate, for the commit message.
    /// </summary>
    private record UpdatedPackage(string Name, string OldVersion, string NewVersion);

    /// <summary>
    /// Returns false as soon as fetching, the package build or the database build fails; build
    /// failures also clear the workspace.
    /// </summary>
    private bool UpdatePackage(Package package, string latestVersion)
    {
        Console.WriteLine("Updating package " + package.Name + " to version " + latestVersion);

        // recreate the work folder
        this.folderService.CreateEmptyWorkspace();

        // download package files
        var workFolder = this.folderService.GetFiles(package.Name);
        // An empty path means the files could not be fetched; the workspace is not cleared again
        // here.
        if (string.IsNullOrEmpty(workFolder))
        {
            //failed
            return false;
        }

        // build package
        if (!this.buildService.BuildPackage(package))
        {
            // failed
            this.folderService.CreateEmptyWorkspace();
            return false;
        }

        // build repository
        if (!this.buildService.BuildRepository())
        {
            // failed
            this.folderService.CreateEmptyWorkspace();
            return false;
        }

        // publish
        this.buildService.PublishPackage(package);

        // keep the new build files in the local repository
        this.folderService.CopyScripts(package.Name);

        // recreate the work folder
        this.folderService.CreateEmptyWorkspace();

        // Reached only after publishing and copying the scripts; the result of PublishPackage is
        // not checked.
        return true;
    }
}
