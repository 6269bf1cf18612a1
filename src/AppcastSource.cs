using System;

namespace ObmeVex;

/// <summary>
/// Where the updater reads its appcast: the OBMEVEX_APPCAST_URL setting, so a run can point at
/// this machine, else the published address.
/// </summary>
public static class AppcastSource
{
    public static string GetUrl()
        => Environment.GetEnvironmentVariable("OBMEVEX_APPCAST_URL") ?? "<appcast-url>";
}
