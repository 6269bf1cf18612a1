using System.Reflection;

namespace ObmeVex;

public static class AssemblyMetadata
{
    private static readonly Assembly ExecutingAssembly =
        Assembly.GetExecutingAssembly();

    private static readonly string Title =
        ExecutingAssembly.GetCustomAttribute<AssemblyTitleAttribute>()?.Title
        ?? "ObmeVex";

    public static readonly string Name =
        ExecutingAssembly.GetCustomAttribute<AssemblyProductAttribute>()?.Product
        ?? "ObmeVex";

    private static readonly string Description =
        ExecutingAssembly.GetCustomAttribute<AssemblyDescriptionAttribute>()?.Description
        ?? "Desktop application";

    private static readonly string Copyright =
        ExecutingAssembly.GetCustomAttribute<AssemblyCopyrightAttribute>()?.Copyright
        ?? "Apache License 2.0";

    /// <summary>
    /// Whitespace is trimmed from the version, and the literal applies when the attribute or its
    /// value is missing.
    /// </summary>
    private static readonly string InformationalVersion =
        ExecutingAssembly.GetCustomAttribute<AssemblyInformationalVersionAttribute>()
            ?.InformationalVersion?.Trim()
        ?? "7.0.9475";
}
