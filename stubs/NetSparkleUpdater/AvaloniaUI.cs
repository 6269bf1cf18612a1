// Stand-in for the NetSparkleUpdater.UI.Avalonia package, which the registry does not serve: the
// base window, the background-colour interface and the two view models that ObmeVex's update
// windows use.
using System.ComponentModel;
using Avalonia.Controls;
using Avalonia.Media;
using NetSparkleUpdater.UI.Avalonia.Interfaces;

namespace NetSparkleUpdater.UI.Avalonia.Controls
{
    public class BaseWindow : Window
    {
    }
}

namespace NetSparkleUpdater.UI.Avalonia.Interfaces
{
    public interface IBackgroundColorChanger
    {
        void ChangeBackgroundColor(Brush color);
    }
}

namespace NetSparkleUpdater.UI.Avalonia.ViewModels
{
    /// <summary>
    /// The title, progress and status of a download; a failed download recolours the window.
    /// </summary>
    public class DownloadProgressWindowViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public IBackgroundColorChanger? BackgroundColorChanger { get; set; }

        public string Title { get; set; } = string.Empty;

        public double Progress { get; private set; }

        public string Status { get; private set; } = string.Empty;

        public void UpdateProgress(long bytesReceived, long totalBytes)
        {
            Progress = totalBytes > 0 ? 100.0 * bytesReceived / totalBytes : 0;
            SetStatus($"{bytesReceived:N0} of {totalBytes:N0} bytes");
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
        }

        public void FinishDownload(bool isDownloadedFileValid)
        {
            SetStatus(isDownloadedFileValid ? "Download finished." : "Download failed.");
            if (!isDownloadedFileValid)
            {
                BackgroundColorChanger?.ChangeBackgroundColor(new SolidColorBrush(Colors.MistyRose));
            }
        }

        private void SetStatus(string status)
        {
            Status = status;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Status)));
        }
    }

    public class MessageNotificationWindowViewModel
    {
        public string Message { get; set; } = string.Empty;
    }
}
