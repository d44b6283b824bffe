/*
 * Declares a command that adds one package, given its name.
 */
namespace kavman.Managers;

public interface IAddManager
{
    void AddPackage(string packageName);
}
