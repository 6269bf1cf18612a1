// Stand-in for the NetSparkleUpdater package, which the registry does not serve: only the members
// that ObmeVex calls. It reads the appcast over HTTP, compares the newest version with the running
// app's, drives the app's windows through its UIFactory and downloads the update with progress.
// Installing and relaunching are not rebuilt, and no signature is verified.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using NetSparkleUpdater.Enums;
using NetSparkleUpdater.Interfaces;
using NetSparkleUpdater.SignatureVerifiers;

namespace NetSparkleUpdater
{
    /// <summary>
    /// One appcast item: its version and the URL of its enclosure.
    /// </summary>
    public sealed record AppCastItem(Version Version, string DownloadLink);

    public sealed record UpdateInfo(UpdateStatus Status, List<AppCastItem> Updates);

    public class SparkleUpdater
    {
        private static readonly XNamespace SparkleNamespace = "http://www.andymatuschak.org/xml-namespaces/sparkle";
        private static readonly HttpClient Client = new HttpClient();
        private readonly string appcastUrl;

        public SparkleUpdater(string appcastUrl, Ed25519Checker signatureVerifier)
        {
            this.appcastUrl = appcastUrl;
        }

        public IUIFactory UIFactory { get; set; } = null!;

        public bool RelaunchAfterUpdate { get; set; }

        public Task<UpdateInfo> CheckForUpdatesQuietly(bool ignoreSkippedVersions)
            => CheckAsync(CancellationToken.None);

        /// <summary>
        /// Shows the checking window while the appcast is read; closing it cancels the check.
        /// </summary>
        public async Task<UpdateInfo> CheckForUpdatesAtUserRequest(bool ignoreSkippedVersions)
        {
            ICheckingForUpdates checking = UIFactory.ShowCheckingForUpdates();
            using var cancel = new CancellationTokenSource();
            checking.UpdatesUIClosing += (_, _) => cancel.Cancel();
            UpdateInfo info = await CheckAsync(cancel.Token);
            if (cancel.IsCancellationRequested)
            {
                return info;
            }
            checking.Close();
            if (info.Status == UpdateStatus.UpdateAvailable)
            {
                ShowUpdateNeededUI(info.Updates, false);
            }
            else
            {
                UIFactory.ShowMessage(info.Status == UpdateStatus.UpdateNotAvailable
                    ? "You have the latest version."
                    : "Could not check for updates.");
            }
            return info;
        }

        /// <summary>
        /// Downloads the newest update into the temporary folder, reporting progress to the download
        /// window; its install button then closes it.
        /// </summary>
        public async void ShowUpdateNeededUI(List<AppCastItem> updates, bool isUpdateAlreadyDownloaded)
        {
            AppCastItem item = updates[0];
            IDownloadProgress progress = UIFactory.CreateProgressWindow($"Downloading version {item.Version}");
            progress.DownloadProcessCompleted += (_, _) => progress.Close();
            progress.Show();
            try
            {
                using HttpResponseMessage response = await Client.GetAsync(item.DownloadLink, HttpCompletionOption.ResponseHeadersRead);
                response.EnsureSuccessStatusCode();
                long total = response.Content.Headers.ContentLength ?? -1;
                string path = Path.Combine(Path.GetTempPath(), Path.GetFileName(new Uri(item.DownloadLink).LocalPath));
                await using Stream source = await response.Content.ReadAsStreamAsync();
                await using FileStream target = File.Create(path);
                var buffer = new byte[16384];
                long received = 0;
                int read;
                while ((read = await source.ReadAsync(buffer)) > 0)
                {
                    await target.WriteAsync(buffer.AsMemory(0, read));
                    received += read;
                    progress.OnDownloadProgressChanged(received, total);
                }
                progress.FinishedDownloadingFile(true);
            }
            catch (Exception)
            {
                progress.FinishedDownloadingFile(false);
            }
        }

        /// <summary>
        /// Reads the appcast: every enclosure with a sparkle:version newer than the running app's,
        /// newest first. A missing server, bad address or bad file means the status could not be
        /// determined.
        /// </summary>
        private async Task<UpdateInfo> CheckAsync(CancellationToken token)
        {
            try
            {
                XDocument appcast = XDocument.Parse(await Client.GetStringAsync(appcastUrl, token));
                Version current = Assembly.GetEntryAssembly()!.GetName().Version!;
                List<AppCastItem> updates = appcast.Descendants("enclosure")
                    .Select(e => new AppCastItem(Version.Parse((string)e.Attribute(SparkleNamespace + "version")!), (string)e.Attribute("url")!))
                    .Where(candidate => candidate.Version > current)
                    .OrderByDescending(candidate => candidate.Version)
                    .ToList();
                return new UpdateInfo(updates.Count > 0 ? UpdateStatus.UpdateAvailable : UpdateStatus.UpdateNotAvailable, updates);
            }
            catch (Exception)
            {
                return new UpdateInfo(UpdateStatus.CouldNotDetermine, new List<AppCastItem>());
            }
        }
    }
}

namespace NetSparkleUpdater.Enums
{
    public enum UpdateStatus
    {
        UpdateAvailable,
        UpdateNotAvailable,
        CouldNotDetermine
    }

    public enum SecurityMode
    {
        OnlyVerifySoftwareDownloads
    }
}

namespace NetSparkleUpdater.SignatureVerifiers
{
    /// <summary>
    /// Keeps its arguments and verifies nothing.
    /// </summary>
    public class Ed25519Checker
    {
        private readonly SecurityMode mode;
        private readonly string publicKey;
        private readonly string publicKeyFile;
        private readonly bool readFileInChunks;
        private readonly long maxFileSize;

        public Ed25519Checker(SecurityMode mode, string publicKey, string publicKeyFile, bool readFileInChunks, long maxFileSize)
        {
            this.mode = mode;
            this.publicKey = publicKey;
            this.publicKeyFile = publicKeyFile;
            this.readFileInChunks = readFileInChunks;
            this.maxFileSize = maxFileSize;
        }
    }
}

namespace NetSparkleUpdater.Events
{
    public delegate void DownloadInstallEventHandler(object sender, bool shouldInstall);
}

namespace NetSparkleUpdater.Interfaces
{
    public interface ICheckingForUpdates
    {
        event EventHandler UpdatesUIClosing;
        void Show();
        void Close();
    }

    public interface IDownloadProgress
    {
        event NetSparkleUpdater.Events.DownloadInstallEventHandler DownloadProcessCompleted;
        void Show();
        void Close();
        void OnDownloadProgressChanged(long bytesReceived, long totalBytes);
        void FinishedDownloadingFile(bool isDownloadedFileValid);
    }

    /// <summary>
    /// Creates the windows that SparkleUpdater drives.
    /// </summary>
    public interface IUIFactory
    {
        ICheckingForUpdates ShowCheckingForUpdates();
        IDownloadProgress CreateProgressWindow(string title);
        void ShowMessage(string message);
    }
}
