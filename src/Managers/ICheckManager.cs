/*
 * Declares a command that checks every package; UpdateManager implements it.
 */
namespace kavman.Managers;

public interface ICheckManager
{
    void CheckPackages();
}
