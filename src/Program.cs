using System;
using Avalonia;
using Avalonia.Controls;

namespace ObmeVex;

/// <summary>
/// Entry point: starts UpdaterApplication with the classic desktop lifetime. The application ends
/// when the main window closes, so closing the splash early with Escape does not end it.
/// </summary>
internal static class Program
{
    [STAThread]
    public static void Main(string[] args) => BuildAvaloniaApp().StartWithClassicDesktopLifetime(args, ShutdownMode.OnMainWindowClose);

    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<UpdaterApplication>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace();
}
