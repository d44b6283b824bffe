namespace kavman.Tests;

using System.Diagnostics;
using System.Text.Json;
using kavman.Services;
using Xunit;

/// <summary>
/// A fresh /tmp/kavman-tests, whose publish folder .ci/setup gives pacman as [galtadex]: kavman.conf,
/// a local repository cloned from origin.git, and the data stubs/aur_server.py serves. The tests
/// share it and pacman, so they stand in one class, run one at a time.
/// </summary>
public class Sandbox
{
    public const string Root = "/tmp/kavman-tests";
    public const string Repo = Root + "/repo";
    private static readonly string port = StartServer();
    private readonly List<object> aur = new();

    public Sandbox(string overrides = "")
    {
        if (Directory.Exists(Root))
            Directory.Delete(Root, true);
        Directory.CreateDirectory(Root + "/publish");
        Directory.CreateDirectory(Root + "/data/aur");
        Environment.CurrentDirectory = Root;
        Git(Root, "init", "-q", "--bare", "origin.git");
        Git(Root, "clone", "-q", "origin.git", "repo");
        Git(Repo, "config", "user.name", "tests");
        Git(Repo, "config", "user.email", "tests@localhost");
        File.WriteAllText(Root + "/kavman.conf", $"""
            # the tests' settings
            BASE_FOLDER=repo
            PACKAGES_FOLDER=repo
            WORK_FOLDER=work

            publish_folder=publish
            AUR_URL={Root}/data/aur/
            AUR_RPC_URL=http://127.0.0.1:{port}/rpc/
            GALTADEX_URL=http://127.0.0.1:{port}/api/
            GIT_URL=http://127.0.0.1:{port}/
            AUR_NAME_OVERRIDES={overrides}
            """);
    }

    public static string Pkgbuild(string name, string version, string package = "true")
    {
        return $"pkgname={name}\npkgver={version}\npkgrel=1\narch=(any)\npackage() {{\n  {package}\n}}\n";
    }

    // a package folder of the local repository
    public void Local(string name, string version)
    {
        Directory.CreateDirectory(Path.Combine(Repo, name));
        File.WriteAllText(Path.Combine(Repo, name, "PKGBUILD"), Pkgbuild(name, version));
    }

    // commits the local repository as "Start" and pushes it to origin.git
    public void Push()
    {
        Git(Repo, "add", "-A");
        Git(Repo, "commit", "-q", "--allow-empty", "-m", "Start");
        Git(Repo, "push", "-q", "-u", "origin", "HEAD");
    }

    // an AUR package: its RPC entry and its git repository
    public void Aur(string name, string version, int votes = 0, string description = "", bool outOfDate = false, string? pkgbuild = null)
    {
        aur.Add(new { Name = name, Version = version + "-1", Description = description, NumVotes = votes, OutOfDate = outOfDate ? (int?)1700000000 : null });
        File.WriteAllText(Root + "/data/aur.json", JsonSerializer.Serialize(aur));
        var source = Root + "/data/source/" + name;
        Git(Root, "init", "-q", source);
        File.WriteAllText(source + "/PKGBUILD", pkgbuild ?? Pkgbuild(name, version));
        Git(source, "add", "-A");
        Git(source, "-c", "user.name=tests", "-c", "user.email=tests@localhost", "commit", "-q", "-m", version);
        Git(Root, "clone", "-q", "--bare", source, Root + "/data/aur/" + name + ".git");
    }

    // a Galtadex release v<version>
    public void Release(string name, string version)
    {
        var folder = Directory.CreateDirectory($"{Root}/data/releases/{name}/v{version}").FullName;
        File.WriteAllText(folder + "/PKGBUILD", Pkgbuild(name, version));
    }

    // runs kavman in the sandbox; returns what it printed
    public string Run(params string[] args)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Program.Main(args);
        }
        finally
        {
            Console.SetOut(console);
        }
        return output.ToString();
    }

    // -Syy: a database written in the same second as pacman's copy looks up to date to -Sy
    public static string Galtadex()
    {
        ProcessRunner.Run("pacman", ["-Syy"]);
        return ProcessRunner.Run("pacman", ["-Sl", "galtadex"], readOutput: true).Output;
    }

    // the newest commit message of origin.git
    public static string Head()
    {
        return ProcessRunner.Run("git", ["log", "-1", "--format=%B"], Root + "/origin.git", readOutput: true).Output.Trim();
    }

    private static void Git(string folder, params string[] args)
    {
        Assert.Equal(0, ProcessRunner.Run("git", args, folder).ExitCode);
    }

    // the stand-in on a free port, which it prints once it listens
    private static string StartServer()
    {
        var script = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../stubs/aur_server.py"));
        var server = Process.Start(new ProcessStartInfo("python3", [script, "0", Root + "/data"]) { RedirectStandardOutput = true })!;
        AppDomain.CurrentDomain.ProcessExit += (_, _) => server.Kill();
        return server.StandardOutput.ReadLine()!;
    }
}
