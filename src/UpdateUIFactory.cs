using System.IO;
using Avalonia.Controls;
using Avalonia.Media.Imaging;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.UI.Avalonia.ViewModels;

namespace ObmeVex;

/// <summary>
/// Creates the project's update windows for the updater, each showing the application icon when
/// one was given.
/// </summary>
public sealed class UpdateUIFactory : IUIFactory
{
    private readonly Bitmap? icon;

    public UpdateUIFactory() { }

    /// <summary>
    /// The two texts are accepted for the caller's sake; these windows show none of them.
    /// </summary>
    public UpdateUIFactory(WindowIcon icon, string headerText, string footerText)
    {
        using var stream = new MemoryStream();
        icon.Save(stream);
        stream.Position = 0;
        this.icon = new Bitmap(stream);
    }

    public ICheckingForUpdates ShowCheckingForUpdates()
    {
        var window = new UpdateCheckWindow(icon!);
        window.Show();
        return window;
    }

    public IDownloadProgress CreateProgressWindow(string title)
        => new DownloadProgressWindow(new DownloadProgressWindowViewModel { Title = title }, icon!);

    public void ShowMessage(string message)
        => new MessageNotificationWindow(new MessageNotificationWindowViewModel { Message = message }, icon!).Show();
}
