using System;
using Avalonia;

namespace ObmeVex;

/// <summary>
/// Entry point: starts UpdaterApplication with the classic desktop lifetime.
/// </summary>
internal static class Program
{
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<UpdaterApplication>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
