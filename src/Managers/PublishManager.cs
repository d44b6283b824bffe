/*
 * Publishes one package that is kept in the local repository. It trims trailing slashes, so "foo/"
 * finds "foo", and looks the package up by exact, case-sensitive name. It then rebuilds the
 * repository database, publishes the package files and refreshes pacman.
 */
namespace kavman.Managers;

using System;
using System.Linq;
using kavman.Services;
using PowerArgs;

public interface IPublishManager
{
    void PublishPackage(string packageName);
}

public class PublishManager : IPublishManager
{
    IFolderService folderService;
    IBuildService buildService;
    IPacmanService pacmanService;

    public PublishManager(IFolderService folderService, IBuildService buildService, IPacmanService pacmanService)
    {
        this.folderService = folderService;
        this.buildService = buildService;
        this.pacmanService = pacmanService;
    }

    public void PublishPackage(string packageName)
    {
        packageName = packageName.TrimEnd('/');
        Console.WriteLine("Publish package " + packageName);

        // SingleOrDefault throws rather than returning null if two repository entries share the
        // name.
        var package = folderService.GetRepository().SingleOrDefault(p => p.Name.Equals(packageName));
        if (package == null)
        {
            Console.WriteLine("Package " + packageName + " not found");
            return;
        }

        // A failed database build stops here, before any files are published or pacman is
        // refreshed.
        if (!buildService.BuildRepository())
        {
            return;
        }

        // publish
        buildService.PublishPackage(package);
        pacmanService.UpdateRepository();
    }

}
