/*
 * Shows update download progress for the NetSparkle updater and lets the user install once a valid
 * file has arrived. The updater calls the IDownloadProgress methods, which pass the values to the
 * view model, and the view model can recolor this window through IBackgroundColorChanger. Both
 * constructors call SetupWindow after InitializeComponent because it reads InstallButton, which
 * exists only once the layout is loaded.
 */
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using NetSparkleUpdater.Events;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.UI.Avalonia.Controls;
using NetSparkleUpdater.UI.Avalonia.Interfaces;
using NetSparkleUpdater.UI.Avalonia.ViewModels;

namespace ObmeVex;

public sealed partial class DownloadProgressWindow : BaseWindow, IDownloadProgress, IBackgroundColorChanger
{
    private bool downloadFinished;
    private DownloadProgressWindowViewModel viewModel;
    private Button installButton;
    public event DownloadInstallEventHandler DownloadProcessCompleted;

    public DownloadProgressWindow()
    {
        InitializeComponent(true);
        SetupWindow();
    }

    public DownloadProgressWindow(DownloadProgressWindowViewModel viewModel, Bitmap icon)
    {
        InitializeComponent(true);
        SetupWindow();
        // The view model becomes the DataContext for bindings and is also kept in the field that
        // the progress methods use. Registering this window with it allows background changes.
        DataContext = this.viewModel = viewModel;
        this.viewModel.BackgroundColorChanger = this;
        // The icon is set only when the layout contains an Image named IconImage.
        if (this.FindControl<Image>("IconImage") is { } iconImage)
        {
            iconImage.Source = icon;
        }
    }

    public void ChangeBackgroundColor(Brush color)
    {
        Background = color;
    }

    public void OnDownloadProgressChanged(long bytesReceived, long totalBytes)
    {
        viewModel.UpdateProgress(bytesReceived, totalBytes);
    }

    /// <summary>
    /// Only a valid download enables the install button.
    /// </summary>
    public void FinishedDownloadingFile(bool isDownloadedFileValid)
    {
        downloadFinished = isDownloadedFileValid;
        installButton.IsEnabled = downloadFinished;
        viewModel.FinishDownload(isDownloadedFileValid);
    }

    /// <summary>
    /// The install button stays disabled until the download has finished; it then reports that
    /// the download should be installed.
    /// </summary>
    private void SetupWindow()
    {
        installButton = InstallButton;
        installButton.IsEnabled = false;
        installButton.Click += (_, _) => DownloadProcessCompleted?.Invoke(this, true);
    }
}
