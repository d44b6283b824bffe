/*
 * Reads KEY=value lines, skipping blank lines and # comments. Each key, after ToPascalCase, sets
 * the public property of that name regardless of case, and keys with no such property are ignored.
 * AUR_NAME_OVERRIDES is parsed into a map from local to AUR names instead.
 */
namespace kavman.Services;

using System.Reflection;
using kavman.Extensions;

/// <summary>
/// Reads KEY=value lines from a settings file; AUR_RPC_URL sets AurRpcURL.
/// </summary>
public class SettingsService : ISettingsService
{
    public string BaseFolder { get; private set; } = "";
    public string WorkFolder { get; private set; } = "";
    public string PackagesFolder { get; private set; } = "";
    public string PublishFolder { get; private set; } = "";
    public string ScriptFolder { get; private set; } = "";
    public string AurURL { get; private set; } = "";
    public string AurRpcURL { get; private set; } = "";
    public string GitURL { get; private set; } = "";
    public string GaltadexURL { get; private set; } = "";
    public IReadOnlyDictionary<string, string> AurNameOverrides { get; private set; } = new Dictionary<string, string>();

    public SettingsService(string file)
    {
        foreach (var line in File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith('#')))
        {
            // Only the first = splits, so a value containing = stays whole.
            var parts = line.Split('=', 2);
            var key = parts[0].ToPascalCase();
            var value = parts[1].Trim();
            // local:aur,local2:aur2
            if (key.Equals(nameof(AurNameOverrides), StringComparison.OrdinalIgnoreCase))
                this.AurNameOverrides = value.Split(',', StringSplitOptions.RemoveEmptyEntries)
                    .Select(pair => pair.Split(':'))
                    .ToDictionary(pair => pair[0].Trim(), pair => pair[1].Trim());
            else
                this.GetType().GetProperty(key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase)?.SetValue(this, value);
        }
    }
}
