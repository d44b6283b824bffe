/*
 * Keeps the repository's package folders and the work folder. GetRepository turns each
 * PACKAGES_FOLDER folder that has a PKGBUILD into a Package, sorted by name. A command empties the
 * work folder, then GetFiles fetches the package's newest PKGBUILD into WORK_FOLDER/name/files:
 * from the latest Galtadex release when one exists, else by cloning the AUR repository.
 * CopyScripts then replaces the package's repository folder with those files.
 */
namespace kavman.Services;

using kavman.Models;

/// <summary>
/// Keeps the package folders of the local repository and the work folder.
/// </summary>
public class FolderService : IFolderService
{
    private readonly ISettingsService settings;
    private readonly IGitService gitService;
    private readonly IGaltadexService galtadexService;

    public FolderService(ISettingsService settings, IGitService gitService, IGaltadexService galtadexService)
    {
        this.settings = settings;
        this.gitService = gitService;
        this.galtadexService = galtadexService;
    }

    public List<Package> GetRepository()
    {
        return Directory.GetDirectories(settings.PackagesFolder)
            .Where(folder => File.Exists(Path.Combine(folder, "PKGBUILD")))
            .Select(folder =>
            {
                var lines = File.ReadAllLines(Path.Combine(folder, "PKGBUILD"));
                return new Package { Name = Path.GetFileName(folder), Version = Value(lines, "pkgver"), Release = Value(lines, "pkgrel") };
            })
            .OrderBy(p => p.Name)
            .ToList();
    }

    public void CreateEmptyWorkspace()
    {
        // makepkg leaves the work folder to builduser
        if (Directory.Exists(settings.WorkFolder))
        {
            // Ownership returns to the current user, so that Delete can remove what builduser
            // made. The trailing colon also sets that user's login group.
            ProcessRunner.Run("sudo", ["chown", "-R", Environment.UserName + ":", settings.WorkFolder]);
            Directory.Delete(settings.WorkFolder, true);
        }
        Directory.CreateDirectory(settings.WorkFolder);
    }

    public string GetFiles(string package)
    {
        var folder = FilesFolder(package);
        var tag = galtadexService.GetLatestRelease(package);
        // A null or empty tag means there is no release, so the AUR is cloned. With mine:theirs,
        // mine clones AUR_URL + "theirs.git".
        var found = string.IsNullOrEmpty(tag)
            ? gitService.GetPackage(package, settings.AurURL + settings.AurNameOverrides.GetValueOrDefault(package, package) + ".git", folder)
            : galtadexService.GetPackageBuild(package, tag, folder);
        // An empty string tells callers nothing was fetched.
        return found ? folder : "";
    }

    public void RemovePackage(string package)
    {
        Directory.Delete(Path.Combine(settings.PackagesFolder, package), true);
    }

    public void CopyScripts(string package)
    {
        var source = FilesFolder(package);
        var target = Path.Combine(settings.PackagesFolder, package);
        // The old folder is deleted so that files dropped from the package don't linger.
        if (Directory.Exists(target))
            Directory.Delete(target, true);
        foreach (var file in Directory.EnumerateFiles(source, "*", SearchOption.AllDirectories))
        {
            var relative = Path.GetRelativePath(source, file);
            // git's folder, makepkg's src/ and pkg/ and the built packages stay behind
            if (relative.Split(Path.DirectorySeparatorChar)[0] is ".git" or "src" or "pkg" || relative.Contains(".pkg.tar."))
                continue;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(target, relative))!);
            File.Copy(file, Path.Combine(target, relative));
        }
    }

    // WORK_FOLDER/package/files
    private string FilesFolder(string package)
    {
        return Path.Combine(settings.WorkFolder, package, "files");
    }

    // pkgver=1.2 or pkgver="1.2"
    private static string Value(string[] lines, string key)
    {
        // Only the first line starting exactly with key= counts, and quotes are stripped. So
        // pkgver="2.5" gives 2.5, and a missing key gives "".
        return lines.FirstOrDefault(l => l.StartsWith(key + "="))?[(key.Length + 1)..].Trim().Trim('"', '\'') ?? "";
    }
}
