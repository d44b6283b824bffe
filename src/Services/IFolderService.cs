namespace kavman.Services;

using System.Collections.Generic;
using kavman.Models;

/// <summary>
/// Manages the local repository folder and the temporary work folder used while building.
/// </summary>
public interface IFolderService
{
    List<Package> GetRepository();

    /// <summary>
    /// $rm -r -f ./work/* > /dev/null 2>&1 
    /// $mkdir -p ./work
    /// $sudo chown -R $(whoami):$(whoami) ./work
    /// </summary>
    void CreateEmptyWorkspace();
    /// <summary>
    /// standard folder </br>
    /// ./work/xxx/files
    /// </summary>
    /// <param name="package"></param>
    /// <returns>workfolder</returns>
    string GetFiles(string package);
    /// <summary>
    /// rm -fr ./workares/packages/package name
    /// </summary>
    /// <param name="package"></param>
    void RemovePackage(string package);

    /// <summary>
    /// Copies the scripts for the named package.
    /// </summary>
    void CopyScripts(string package);
}
