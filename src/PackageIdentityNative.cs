using System;
using System.Runtime.InteropServices;
using System.Text;

namespace ObmeVex;

/// <summary>
/// Reports the Windows package identity; the length is passed in and updated with the required size
/// in characters.
/// </summary>
public static class PackageIdentityNative
{
    [DllImport("kernel32.dll", EntryPoint = "GetCurrentPackageFullName", ExactSpelling = true, CharSet = CharSet.Unicode)]
    private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);

    /// <summary>
    /// False where the API does not exist (Linux, macOS, Windows before 8) or reports no package.
    /// </summary>
    public static bool HasPackageIdentity()
    {
        const int AppModelErrorNoPackage = 15700;
        int length = 0;
        try
        {
            return GetCurrentPackageFullName(ref length, null) != AppModelErrorNoPackage;
        }
        catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
        {
            return false;
        }
    }
}
