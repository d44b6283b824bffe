namespace kavman.Services;

using kavman.Models;

/// <summary>
/// Looks up package versions and searches on the AUR. Lookups go by the AUR name, taken from
/// AurNameOverrides where the local name differs.
/// </summary>
public interface IAurService
{
    /// <summary>
    /// Get the latest version for the given AUR package from https://aur.archlinux.org/rpc/
    /// packageName-pkgver-pkgrel
    /// packageName.pkgver.pkgrel.pkg.tar.zst
    /// packageName.pkgver.pkgrel.pkg.tar.zst.sig
    /// </summary>
    /// <param name="package"></param>
    /// <returns>Version</returns>
    string GetVersion(Package package);

    /// <summary>
    /// Batch-fetch AUR versions for many packages in a single round-trip.
    /// Keys are the names we looked up (see <see cref="ISettingsService.AurNameOverrides"/>);
    /// missing packages are omitted entirely.
    /// </summary>
    IDictionary<string, string> GetVersions(IEnumerable<Package> packages);

    /// <summary>
    /// Search the AUR for packages matching the given query (name and description, case-insensitive).
    /// </summary>
    IList<AurSearchResult> Search(string query);
}
