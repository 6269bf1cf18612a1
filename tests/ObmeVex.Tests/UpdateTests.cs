/*
 * Checks headlessly that the download window's install button stays disabled through progress and
 * a failed download, turns on after a successful one, and that clicking it reports true.
 */
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using Xunit;

namespace ObmeVex.Tests;

public class UpdateTests
{
    [AvaloniaFact]
    public void DownloadWindow_EnablesInstallOnlyAfterAValidDownload_AndReportsTheInstall()
    {
        var window = (DownloadProgressWindow)new UpdateUIFactory().CreateProgressWindow("Downloading");
        // Stays null unless the event fires, so the final assertion also proves that the click
        // raised it.
        bool? install = null;
        window.DownloadProcessCompleted += (_, shouldInstall) => install = shouldInstall;
        window.Show();

        window.OnDownloadProgressChanged(50, 100);
        Assert.False(window.InstallButton.IsEnabled);
        window.FinishedDownloadingFile(false);
        Assert.False(window.InstallButton.IsEnabled);

        window.FinishedDownloadingFile(true);
        Assert.True(window.InstallButton.IsEnabled);
        window.InstallButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.True(install);
    }
}
