namespace kavman.Models;

/// <summary>
/// A package of the local repository or of the galtadex pacman repository.
/// </summary>
public class Package
{
    public string Name { get; set; } = "";
    public string Version { get; set; } = "";
    public string Release { get; set; } = "";
    public bool Installed { get; set; }
}
