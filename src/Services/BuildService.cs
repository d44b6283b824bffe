/*
 * Runs makepkg, repo-add and cp under sudo between the work and publish folders. BuildPackage
 * makes a package as builduser in WORK_FOLDER/name/files. BuildRepository adds every built package
 * under the work folder to the galtadex database. PublishPackage copies one package's built files
 * and signatures to the publish folder. PublishRepository deletes the database and rebuilds it
 * from the published packages that still have a repository folder, so a removed package drops out.
 */
namespace kavman.Services;

using kavman.Models;

/// <summary>
/// Builds packages with makepkg and publishes them in the galtadex pacman repository.
/// </summary>
public class BuildService : IBuildService
{
    private readonly ISettingsService settings;
    private readonly IFolderService folderService;

    public BuildService(ISettingsService settings, IFolderService folderService)
    {
        this.settings = settings;
        this.folderService = folderService;
    }

    private string Database => Path.Combine(settings.PublishFolder, "galtadex.db.tar.zst");

    public bool BuildPackage(Package package)
    {
        // makepkg does not run as root
        var folder = Path.Combine(settings.WorkFolder, package.Name);
        // The folder is handed to builduser first, or makepkg could not write its src/, pkg/ and
        // package files there.
        ProcessRunner.Run("sudo", ["chown", "-R", "builduser:builduser", folder]);
        return ProcessRunner.Run("sudo", ["-u", "builduser", "makepkg", "--clean"], Path.Combine(folder, "files")).ExitCode == 0;
    }

    public bool BuildRepository()
    {
        var packages = Directory.GetFiles(settings.WorkFolder, "*.pkg.tar.zst", SearchOption.AllDirectories);
        // Having no built package counts as success. repo-add --remove also deletes the file of a
        // version it replaces.
        return packages.Length == 0
            || ProcessRunner.Run("sudo", ["repo-add", "--remove", "--sign", Database, .. packages]).ExitCode == 0;
    }

    public bool PublishPackage(Package package)
    {
        var folder = Path.Combine(settings.WorkFolder, package.Name, "files");
        var files = Directory.GetFiles(folder, "*.pkg.tar.zst").Concat(Directory.GetFiles(folder, "*.sig"));
        return ProcessRunner.Run("sudo", ["cp", .. files, settings.PublishFolder]).ExitCode == 0;
    }

    public bool PublishRepository()
    {
        var old = Directory.GetFiles(settings.PublishFolder, "galtadex.db*").Concat(Directory.GetFiles(settings.PublishFolder, "galtadex.files*"));
        ProcessRunner.Run("sudo", ["rm", "-f", .. old]);
        // name-pkgver-pkgrel-arch.pkg.tar.zst, named as in the local repository or on the AUR
        var names = folderService.GetRepository().SelectMany(p => new[] { p.Name, settings.AurNameOverrides.GetValueOrDefault(p.Name, p.Name) }).ToHashSet();
        var packages = Directory.GetFiles(settings.PublishFolder, "*.pkg.tar.zst")
            .Where(file => names.Contains(string.Join('-', Path.GetFileName(file).Split('-').SkipLast(3))));
        return ProcessRunner.Run("sudo", ["repo-add", "--sign", Database, .. packages]).ExitCode == 0;
    }
}
