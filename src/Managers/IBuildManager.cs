/*
 * Declares a command that builds one package, given its name.
 */
namespace kavman.Managers;

public interface IBuildManager
{
    void BuildPackage(string packageName);
}
