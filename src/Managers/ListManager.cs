/*
 * Prints package lists to the console, and ListTarget chooses the source. Local reads the
 * repository folder through IFolderService. Installed and All read the list from IPacmanService,
 * and Installed keeps only entries with the Installed flag. Each line shows the name padded to 30
 * characters, a tab and version-release. A count of the printed packages follows the list.
 */
namespace kavman.Managers;

using System;
using System.Linq;
using kavman.Models;
using kavman.Services;
using PowerArgs;

public enum ListTarget
{
    All,
    Local,
    Installed
}

public interface IListManager
{
    void ListPackages(ListTarget target);
}

public class ListManager:IListManager
{
    IPacmanService pacmanService;
    IFolderService folderService;

    public ListManager(IPacmanService pacmanService, IFolderService folderService)
    {
        this.pacmanService = pacmanService;
        this.folderService = folderService;
    }

    public void ListPackages(ListTarget target)
    {
        // A value outside the three named targets matches no case and prints nothing.
        switch (target)
        {
            case ListTarget.Local:
                this.ListLocal();
                break;

            case ListTarget.Installed:
                this.ListInstalled();
                break;

            case ListTarget.All:
                this.ListAll();
                break;

        }
    }

    private void ListLocal()
    {
        var list = folderService.GetRepository();
        foreach (var package in list)
        {
            Console.WriteLine($"{package.Name,-30}\t{package.Version}-{package.Release}");
        }
        Console.WriteLine($"{list.Count} packages found.");
    }

    private void ListInstalled()
    {
        var list = pacmanService.GetGaltadex();
        foreach (var package in list.Where(p=>p.Installed))
        {
            Console.WriteLine($"{package.Name,-30}\t{package.Version}-{package.Release}");
        }
        // Counts with the same Installed filter as the loop, so the total matches the lines
        // printed.
        Console.WriteLine($"{list.Count(p => p.Installed)} packages found.");
    }

    private void ListAll()
    {
        var list = pacmanService.GetGaltadex();
        foreach (var package in list)
        {
            Console.WriteLine($"{package.Name,-30}\t{package.Version}-{package.Release}");
        }
        Console.WriteLine($"{list.Count} packages found.");
    }
}
