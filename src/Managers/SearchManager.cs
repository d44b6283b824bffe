/*
 * Searches the AUR and prints the matches, most-voted first and then by name. An asterisk marks
 * each result that is already kept in the local repository. Local names go through
 * AurNameOverrides before the comparison, so a package kept under another local name still matches
 * its AUR entry.
 */
namespace kavman.Managers;

using System;
using System.Linq;
using kavman.Services;
using PowerArgs;

public interface ISearchManager
{
    void SearchPackages(string query);
}

public class SearchManager : ISearchManager
{
    IAurService aurService;
    IFolderService folderService;
    ISettingsService settings;

    public SearchManager(IAurService aurService, IFolderService folderService, ISettingsService settings)
    {
        this.aurService = aurService;
        this.folderService = folderService;
        this.settings = settings;
    }

    public void SearchPackages(string query)
    {
        var results = aurService.Search(query);
        // An empty result prints a message and skips reading the local repository.
        if (results.Count == 0)
        {
            Console.WriteLine("No AUR packages found matching '" + query + "'");
            return;
        }
        var overrides = settings.AurNameOverrides;
        // The set ignores case, so local "Foo" marks AUR result "foo"; packages without an
        // override are compared under their own name.
        var localNames = folderService.GetRepository()
            .Select(p => overrides.TryGetValue(p.Name, out var aur) ? aur : p.Name)
            .ToHashSet(StringComparer.OrdinalIgnoreCase);
        foreach (var result in results.OrderByDescending(r => r.NumVotes).ThenBy(r => r.Name))
        {
            var tracked = localNames.Contains(result.Name) ? "*" : " ";
            var outOfDate = result.OutOfDate ? " [out-of-date]" : string.Empty;
            Console.WriteLine($"{tracked} {result.Name,-40}\t{result.Version,-20}\t{result.NumVotes,5} votes\t{result.Description}{outOfDate}");
        }
    }
}
