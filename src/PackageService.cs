/*
 * Gives the installed-app check of Utils through a scene-wide singleton instance.
 */
using UnityEngine;

public class PackageService : Singleton<PackageService>
{
    public bool IsPackageInstalled(string packageId)
    {
        return SolviVex.Utils.IsPackageInstalled(packageId);
    }
}
