/*
 * Adds a package to the local repository only when no repository folder already has its name. It
 * fetches the newest build files into an empty work folder, copies them into the package's folder,
 * and then commits and pushes just that path from the base folder.
 */
namespace kavman.Managers;

using System;
using System.Linq;
using kavman.Services;

/// <summary>
/// Adds a package's newest build files to the local repository and commits them; building and
/// publishing are left to `build` and `publish`.
/// </summary>
public class AddManager : IAddManager
{
    private readonly IFolderService folderService;
    private readonly IGitService gitService;
    private readonly ISettingsService settings;

    public AddManager(IFolderService folderService, IGitService gitService, ISettingsService settings)
    {
        this.folderService = folderService;
        this.gitService = gitService;
        this.settings = settings;
    }

    public void AddPackage(string packageName)
    {
        // Trailing slashes are cut so that "fresh/" names the same folder as "fresh".
        packageName = packageName.TrimEnd('/');
        Console.WriteLine("Add package " + packageName);

        if (folderService.GetRepository().Any(p => p.Name.Equals(packageName)))
        {
            Console.WriteLine("Package " + packageName + " is already in the repository");
            return;
        }

        // GetFiles clones into the work folder, and git refuses to clone into a folder that isn't
        // empty.
        folderService.CreateEmptyWorkspace();
        if (string.IsNullOrEmpty(folderService.GetFiles(packageName)))
        {
            Console.WriteLine("Package " + packageName + " not found");
            return;
        }
        folderService.CopyScripts(packageName);
        // The work folder is emptied again so the next command starts clean.
        folderService.CreateEmptyWorkspace();

        gitService.CommitAndPush(settings.BaseFolder, new[] { packageName }, "Package " + packageName + " toegevoegd");
    }
}
