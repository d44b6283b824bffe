namespace kavman.Services;

/// <summary>
/// Folder paths and service URLs the tool reads its configuration from.
/// </summary>
public interface ISettingsService
{
    public string BaseFolder { get; }
    public string WorkFolder { get; }
    public string PackagesFolder { get; }
    public string PublishFolder { get; }
    public string ScriptFolder { get; }
    public string AurURL { get; }
    public string AurRpcURL { get; }
    public string GitURL { get; }
    public string GaltadexURL { get; }

    // Maps local package name -> AUR package name for packages whose local name
    // differs from the AUR name.
    IReadOnlyDictionary<string, string> AurNameOverrides { get; }
}
