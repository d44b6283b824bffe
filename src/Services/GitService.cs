namespace kavman.Services;

/// <summary>
/// Runs git for package sources and the local repository.
/// </summary>
public class GitService : IGitService
{
    public bool GetPackage(string package, string gitUrl, string workFolder)
    {
        return ProcessRunner.Run("git", ["clone", "--depth", "1", gitUrl, workFolder]).ExitCode == 0;
    }

    public bool CommitAndPush(string repoFolder, IEnumerable<string> paths, string message)
    {
        if (ProcessRunner.Run("git", ["add", "-A", "--", .. paths], repoFolder).ExitCode != 0)
            return false;
        // git diff --quiet exits 0 when nothing is staged
        if (ProcessRunner.Run("git", ["diff", "--cached", "--quiet"], repoFolder).ExitCode == 0)
            return true;
        return ProcessRunner.Run("git", ["commit", "-m", message], repoFolder).ExitCode == 0
            && ProcessRunner.Run("git", ["push"], repoFolder).ExitCode == 0;
    }
}
