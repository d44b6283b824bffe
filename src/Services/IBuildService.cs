namespace kavman.Services;

using kavman.Models;

/// <summary>
/// Each step reports success as a bool so callers can stop the sequence on the first failure.
/// </summary>
public interface IBuildService
{
    bool BuildPackage(Package package);
    /// <summary>
    /// $sudo -u builduser makepkg --clean
    /// </summary>
    /// <returns>success</returns>
    bool BuildRepository();
    /// <summary>
    /// $sudo cp *.zst /var/www/html/pacrepo/
    /// $sudo cp *.sig /var/www/html/pacrepo/
    /// </summary>
    bool PublishPackage(Package package);
    /// <summary>
    /// $sudo repo-add /var/www/html/pacrepo/pacrepo.db.tar.zst /var/www/html/pacrepo/*.zst --sign
    /// </summary>
    bool PublishRepository();
}
