namespace kavman.Managers;

using System;
using System.Linq;
using kavman.Services;

/// <summary>
/// Builds a package of the local repository from its newest files; the result stays in the work
/// folder for `publish`.
/// </summary>
public class BuildManager : IBuildManager
{
    private readonly IFolderService folderService;
    private readonly IBuildService buildService;

    public BuildManager(IFolderService folderService, IBuildService buildService)
    {
        this.folderService = folderService;
        this.buildService = buildService;
    }

    public void BuildPackage(string packageName)
    {
        packageName = packageName.TrimEnd('/');
        Console.WriteLine("Build package " + packageName);

        var package = folderService.GetRepository().SingleOrDefault(p => p.Name.Equals(packageName));
        if (package == null)
        {
            Console.WriteLine("Package " + packageName + " not found");
            return;
        }

        folderService.CreateEmptyWorkspace();
        if (string.IsNullOrEmpty(folderService.GetFiles(packageName)))
            return;
        buildService.BuildPackage(package);
    }
}
