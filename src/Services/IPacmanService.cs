namespace kavman.Services;

using kavman.Models;

/// <summary>
/// Queries and drives the local pacman installation.
/// </summary>
public interface IPacmanService
{
    List<Package> GetGaltadex();

    // get and install all 
    void UpdateRepository();

    void UpdateSoftware();
}
