namespace kavman.Services;

/// <summary>
/// Git operations on package sources and the repository folder.
/// </summary>
public interface IGitService
{
    /// <summary>
    /// standard folder </br>
    /// ./work/xxx/files
    /// </summary>
    /// <param name="package"></param>
    /// <returns>success</returns>
    bool GetPackage(string package, string gitUrl, string workFolder);
    /// <summary>
    /// Stages <paramref name="paths"/> (repo-relative), commits with <paramref name="message"/>, and pushes.
    /// No-op when nothing is staged.
    /// </summary>
    bool CommitAndPush(string repoFolder, IEnumerable<string> paths, string message);
}
