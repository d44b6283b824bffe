/*
 * Removes a package using the same slash trim and exact-name lookup as publishing. It deletes the
 * package's files from the repository folder, then commits and pushes that path in the git
 * repository at BaseFolder. Finally it rebuilds and publishes the repository database and
 * refreshes pacman.
 */
namespace kavman.Managers;

using System;
using System.Linq;
using kavman.Services;
using PowerArgs;

public interface IRemoveManager
{
    void RemovePackage(string packageName);
}

public class RemoveManager : IRemoveManager
{
    IFolderService folderService;
    IBuildService buildService;
    IPacmanService pacmanService;
    IGitService gitService;
    ISettingsService settings;

    public RemoveManager(IFolderService folderService, IBuildService buildService, IPacmanService pacmanService, IGitService gitService, ISettingsService settings)
    {
        this.folderService = folderService;
        this.buildService = buildService;
        this.pacmanService = pacmanService;
        this.gitService = gitService;
        this.settings = settings;
    }

    public void RemovePackage(string packageName)
    {
        packageName = packageName.TrimEnd('/');
        Console.WriteLine("Remove package " + packageName);

        // SingleOrDefault throws if the name appears more than once in the repository.
        var package = folderService.GetRepository().SingleOrDefault(p => p.Name.Equals(packageName));
        if (package == null)
        {
            Console.WriteLine("Package " + packageName + " not found");
            return;
        }

        // remove package files from repository
        folderService.RemovePackage(packageName);

        // commit and push
        gitService.CommitAndPush(settings.BaseFolder, new[] { packageName }, "Package " + packageName + " verwijderd");

        // build and publish repository
        if (!buildService.BuildRepository())
        {
            return;
        }

        // The files are already deleted and pushed by this point. So when the database build above
        // fails, git shows the removal but the published database is not rebuilt.
        buildService.PublishRepository();
        pacmanService.UpdateRepository();
    }

}
