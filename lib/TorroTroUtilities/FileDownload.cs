/*
 * Downloads one URL on a thread-pool task into a .part file in the Installers folder, then renames
 * it over any earlier file of the same name and reports the result through one of two events.
 * Start sets IsRunning before queueing Download, and Download's finally clears it, so a caller
 * polling IsRunning sees the download as running from the moment Start returns. Stop only cancels
 * the shared token, which the request and the check after the copy observe, so a stop seen there
 * ends in FileDownloadFailed.
 */
using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace TorroTroUtilities
{
    public class DownloadFailedEventArgs : EventArgs
    {
        public DownloadFailedEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }

        public override string ToString() => Exception?.ToString() ?? string.Empty;
    }

    /// <summary>
    /// Downloads an installer over HTTP into the Installers folder, under the file name of its URL.
    /// Raises exactly one of its two events, also when stopped, and is running until then.
    /// </summary>
    public class FileDownload : IDisposable
    {
        private readonly string _url;
        private readonly CancellationTokenSource _cancellation = new CancellationTokenSource();
        private volatile bool _isRunning;

        public FileDownload(string url)
        {
            _url = url;
        }

        public event EventHandler<DownloadFailedEventArgs> FileDownloadFailed;

        public event EventHandler FileDownloadSucceeded;

        public bool IsRunning => _isRunning;

        public void Start()
        {
            // Set here rather than inside Download, so IsRunning is already true before the queued
            // task has begun.
            _isRunning = true;
            Task.Run(Download);
        }

        public void Stop() => _cancellation.Cancel();

        private async Task Download()
        {
            var target = Path.Combine(SettingFileHelper.InstallersFolder, Path.GetFileName(new Uri(_url).LocalPath));
            try
            {
                Directory.CreateDirectory(SettingFileHelper.InstallersFolder);
                // ResponseHeadersRead returns once the headers arrive, so the body streams into
                // the file instead of being buffered in memory first.
                using (var client = new HttpClient())
                using (var response = await client.GetAsync(_url, HttpCompletionOption.ResponseHeadersRead, _cancellation.Token))
                {
                    response.EnsureSuccessStatusCode();
                    using (var file = File.Create(target + ".part"))
                    {
                        await response.Content.CopyToAsync(file);
                    }
                }
                // The copy above is not given the token, so a Stop that came during it is caught
                // here; the catch then deletes the partial file.
                _cancellation.Token.ThrowIfCancellationRequested();
                // File.Move fails when the target exists, so an earlier file of this name is
                // deleted first; File.Delete does nothing when there is none.
                File.Delete(target);
                File.Move(target + ".part", target);
                Logging.Info($"FileDownload: {_url} saved to {target}");
                FileDownloadSucceeded?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception e)
            {
                Logging.Warning($"FileDownload: {_url} failed: {e.Message}");
                File.Delete(target + ".part");
                FileDownloadFailed?.Invoke(this, new DownloadFailedEventArgs(e));
            }
            finally
            {
                // Cleared only after the event handlers have returned, so handlers still see
                // IsRunning as true.
                _isRunning = false;
            }
        }

        public void Dispose() => _cancellation.Dispose();
    }
}
