using System;
using System.Reflection;
using System.Threading;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Headless;
using Avalonia.Threading;
using ObmeVex;
using ObmeVex.Tests;

[assembly: AvaloniaTestApplication(typeof(TestApplication))]

namespace ObmeVex.Tests;

/// <summary>
/// The program's own application on the headless platform.
/// </summary>
public static class TestApplication
{
    /// <summary>
    /// The application gets a desktop lifetime before it initializes, as under Program.Main, so its
    /// start-up shows the splash and then the main window. The headless session sets up without a
    /// lifetime, so the builder's lifetime field is set before the application is created.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<UpdaterApplication>()
            .UseHeadless(new AvaloniaHeadlessPlatformOptions())
            .AfterPlatformServicesSetup(builder => typeof(AppBuilder)
                .GetField("_lifetime", BindingFlags.NonPublic | BindingFlags.Instance)!
                .SetValue(builder, new ClassicDesktopStyleApplicationLifetime()));

    /// <summary>
    /// Waits for the splash to give way to the main window.
    /// </summary>
    public static ClassicDesktopStyleApplicationLifetime StartDesktop()
    {
        var desktop = (ClassicDesktopStyleApplicationLifetime)Application.Current!.ApplicationLifetime!;
        Pump(() => desktop.MainWindow != null);
        return desktop;
    }

    /// <summary>
    /// Runs the dispatcher until the condition holds, for at most five seconds.
    /// </summary>
    public static void Pump(Func<bool> done)
    {
        DateTime end = DateTime.Now.AddSeconds(5);
        while (!done() && DateTime.Now < end)
        {
            Dispatcher.UIThread.RunJobs();
            Thread.Sleep(20);
        }
        Dispatcher.UIThread.RunJobs();
    }
}
