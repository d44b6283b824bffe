namespace kavman.Services;

using kavman.Models;

/// <summary>
/// Each step reports success as a bool so callers can stop the sequence on the first failure.
/// </summary>
public interface IBuildService
{
    /// <summary>
    /// Builds WORK_FOLDER/name/files as builduser:
    /// $sudo -u builduser makepkg --clean
    /// </summary>
    /// <returns>success</returns>
    bool BuildPackage(Package package);
    /// <summary>
    /// Adds the packages built in the work folder to PUBLISH_FOLDER/galtadex.db.tar.zst:
    /// $sudo repo-add --remove --sign
    /// </summary>
    /// <returns>success</returns>
    bool BuildRepository();
    /// <summary>
    /// $sudo cp *.pkg.tar.zst *.sig PUBLISH_FOLDER
    /// </summary>
    bool PublishPackage(Package package);
    /// <summary>
    /// A new database of the published packages still in the local repository:
    /// $sudo repo-add --sign
    /// </summary>
    bool PublishRepository();
}
