/*
 * Logs unhandled exceptions to standard error, shows a splash screen and then the unit converter
 * main window. When PackageIdentityNative reports no package identity, it also sets up NetSparkle
 * and checks for updates quietly. The updater field stays null until that setup runs, so a
 * user-requested check does nothing before then.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Platform;
using Avalonia.Threading;
using NetSparkleUpdater;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.SignatureVerifiers;

namespace ObmeVex;

public sealed partial class UpdaterApplication : Application
{
    private SparkleUpdater updater;
    private ConfigurationHolder configuration;

    public UpdaterApplication()
    {
    }

    public override async void OnFrameworkInitializationCompleted()
    {
        // Each of the three exception sources has its own overload of HandleUnhandledException,
        // and every overload writes the exception to standard error.
        AppDomain.CurrentDomain.UnhandledException += HandleUnhandledException;
        TaskScheduler.UnobservedTaskException += HandleUnhandledException;
        Dispatcher.UIThread.UnhandledException += HandleUnhandledException;

        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
        {
            var splash = new SplashWindow();
            splash.Show();
            // The splash stays visible for 1500 ms, or 1.5 seconds, before the main window
            // appears.
            await Task.Delay(1500);

            var mainWindow = new MainWindow { DataContext = new UnitConverterViewModel() };
            desktop.MainWindow = mainWindow;
            mainWindow.Show();
            // The splash closes only after the main window is shown and set as MainWindow, so a
            // window stays open during the switch.
            splash.Close();

            if (!PackageIdentityNative.HasPackageIdentity())
            {
                await InitializeUpdaterAsync();
            }
        }

        // The base call comes after both awaits, so it runs only after the splash delay and any
        // updater setup are done.
        base.OnFrameworkInitializationCompleted();
    }

    public override void Initialize()
    {
        AvaloniaXamlLoader.Load(this);
        Name = AssemblyMetadata.Name;
        InitializeServices();
    }

    public async Task CheckForUpdatesAsync()
    {
        // Returns without doing anything when no updater was created, for example on a packaged
        // install.
        if (updater == null)
        {
            return;
        }
        await updater.CheckForUpdatesAtUserRequest(false);
    }

    public async void ShowAboutDialog()
    {
        if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop && desktop.MainWindow is { } owner)
        {
            await new AboutDialog().ShowDialog(owner);
        }
    }

    private async Task InitializeUpdaterAsync()
    {
        // With SecurityMode.OnlyVerifySoftwareDownloads, the Ed25519 checker verifies downloaded
        // software only.
        var verifier = new Ed25519Checker(SecurityMode.OnlyVerifySoftwareDownloads, "<ed25519-public-key>", "<public-key-file>", false, 26214400);
        WindowIcon icon = null;
        // If the icon fails to load, the error is ignored, and the updater falls back to an
        // UpdateUIFactory without an icon.
        try
        {
            using (Stream stream = AssetLoader.Open(new Uri("<app-icon-uri>"), null))
            {
                icon = new WindowIcon(stream);
            }
        }
        catch (Exception)
        {
        }

        string appcastUrl = AppcastSource.GetUrl();
        updater = new SparkleUpdater(appcastUrl, verifier)
        {
            UIFactory = icon != null ? new UpdateUIFactory(icon, string.Empty, string.Empty) : new UpdateUIFactory(),
            RelaunchAfterUpdate = true
        };

        UpdateInfo info = await updater.CheckForUpdatesQuietly(false);
        // The update prompt appears only when the quiet check reports UpdateAvailable.
        if (info.Status == UpdateStatus.UpdateAvailable)
        {
            updater.ShowUpdateNeededUI(info.Updates, false);
        }
    }

    private void InitializeServices()
    {
        configuration = new ConfigurationHolder();
    }

    private static void HandleUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
        Console.Error.WriteLine(e.ExceptionObject);
    }

    private static void HandleUnhandledException(object? sender, UnobservedTaskExceptionEventArgs e)
    {
        Console.Error.WriteLine(e.Exception);
    }

    /// <summary>
    /// Marked handled so that an exception in a UI handler leaves the window open.
    /// </summary>
    private static void HandleUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
    {
        Console.Error.WriteLine(e.Exception);
        e.Handled = true;
    }
}
