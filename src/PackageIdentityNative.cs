using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Reports the Windows package identity; the length is passed in and updated with the required size
/// in characters.
/// </summary>
public static class PackageIdentityNative
{
    [DllImport("kernel32.dll", EntryPoint = "GetCurrentPackageFullName", ExactSpelling = true, CharSet = CharSet.Unicode)]
    private static extern int GetCurrentPackageFullName(ref int packageFullNameLength, StringBuilder packageFullName);
}
