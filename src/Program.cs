/*
 * Parses the command line with PowerArgs and runs the action method named by the first argument.
 * The constructor reads kavman.conf from the current folder and builds one instance of each
 * service, in the order their dependencies need. Each action then builds a fresh manager over
 * those shared services, and Update and Check share one factory for the manager that needs the
 * most of them.
 */
namespace kavman;

using kavman.Managers;
using kavman.Services;
using PowerArgs;
using Serilog;

/// <summary>
/// kavman &lt;command&gt;, with the settings of kavman.conf in the current folder.
/// </summary>
[ArgExceptionBehavior(ArgExceptionPolicy.StandardExceptionHandling)]
public class Program
{
    private readonly Serilog.Core.Logger logger;
    private readonly ISettingsService settings;
    private readonly IGitService gitService;
    private readonly IGaltadexService galtadexService;
    private readonly IFolderService folderService;
    private readonly IAurService aurService;
    private readonly IBuildService buildService;
    private readonly IPacmanService pacmanService;

    public Program()
    {
        // The console logger goes only to UpdateManager.
        this.logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
        // This is a relative path, so the settings come from the folder the command runs in. A
        // missing file makes the constructor throw before any action runs.
        this.settings = new SettingsService("kavman.conf");
        this.gitService = new GitService();
        this.galtadexService = new GaltadexService(settings);
        // FolderService takes the git and Galtadex services, so those two must be built first.
        this.folderService = new FolderService(settings, gitService, galtadexService);
        this.aurService = new AurService(settings);
        this.buildService = new BuildService(settings, folderService);
        this.pacmanService = new PacmanService();
    }

    [HelpHook, ArgShortcut("-?"), ArgDescription("Shows this help")]
    public bool Help { get; set; }

    [ArgActionMethod, ArgDescription("Lists the packages of galtadex, of the local repository or those installed")]
    public void List([ArgPosition(1), ArgDefaultValue(ListTarget.All)] ListTarget target)
    {
        new ListManager(pacmanService, folderService).ListPackages(target);
    }

    [ArgActionMethod, ArgDescription("Searches the AUR")]
    public void Search([ArgPosition(1), ArgRequired] string query)
    {
        new SearchManager(aurService, folderService, settings).SearchPackages(query);
    }

    [ArgActionMethod, ArgDescription("Updates every package, or the one named")]
    public void Update([ArgPosition(1)] string? package)
    {
        // Without a name every package is updated; with one, only that package is.
        if (package is null)
            UpdateManager().UpdatePackages();
        else
            UpdateManager().UpdatePackage(package);
    }

    [ArgActionMethod, ArgDescription("Tells which packages can be updated")]
    public void Check()
    {
        UpdateManager().CheckPackages();
    }

    [ArgActionMethod, ArgDescription("Adds a package to the local repository")]
    public void Add([ArgPosition(1), ArgRequired] string package)
    {
        new AddManager(folderService, gitService, settings).AddPackage(package);
    }

    [ArgActionMethod, ArgDescription("Builds a package")]
    public void Build([ArgPosition(1), ArgRequired] string package)
    {
        new BuildManager(folderService, buildService).BuildPackage(package);
    }

    [ArgActionMethod, ArgDescription("Publishes a built package")]
    public void Publish([ArgPosition(1), ArgRequired] string package)
    {
        new PublishManager(folderService, buildService, pacmanService).PublishPackage(package);
    }

    [ArgActionMethod, ArgDescription("Removes a package")]
    public void Remove([ArgPosition(1), ArgRequired] string package)
    {
        new RemoveManager(folderService, buildService, pacmanService, gitService, settings).RemovePackage(package);
    }

    public static void Main(string[] args)
    {
        // PowerArgs constructs a Program, binds args to the action's parameters and invokes it.
        // Argument errors are handled by its standard exception behaviour declared on the class.
        Args.InvokeAction<Program>(args);
    }

    private UpdateManager UpdateManager()
    {
        return new UpdateManager(logger, folderService, aurService, galtadexService, buildService, pacmanService, gitService, settings);
    }
}
