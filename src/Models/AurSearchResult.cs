namespace kavman.Models;

/// <summary>
/// A package the AUR found for a search.
/// </summary>
public class AurSearchResult
{
    public string Name { get; set; } = "";
    public string Version { get; set; } = "";
    public string Description { get; set; } = "";
    public int NumVotes { get; set; }
    public bool OutOfDate { get; set; }
}
