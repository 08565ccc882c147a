/*
 * Downloads the product update installer and records its progress through UpdateSettingsFile:
 * first Downloading, then Downloaded or DownloadFailed. DoWork checks for a network, then picks a
 * path based on the UpdateServer app setting: a mock path that copies a local file, or a real path
 * using FileDownload. Completion reaches one of the two handler methods, which the mock path calls
 * directly and the real path subscribes to as FileDownload events. Those handlers write the final
 * status and set _hasFinishedDownloading, and DoWork waits on that flag.
 */
using System;
using System.Configuration;
using System.Net.NetworkInformation;
using System.Threading;
using TorroTroUtilities;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace ValneRa.StateClasses
{
    [SuppressMessage("ReSharper", "UnusedMember.Global")]
    internal class DownloadState : State
    {
        /// <summary>
        /// Polled only by the real download path; the mock copy never reads it.
        /// </summary>
        public bool Stop { get; set; }

        protected override void DoWork()
        {
            Logging.Info("DownloadState.DoWork");

            if (NetworkInterface.GetIsNetworkAvailable())
            {

                // Cleared before either path starts, so the wait below ends only once a handler
                // for this run sets it.
                _hasFinishedDownloading = false;

                UpdateSettingsFile(StatusValue.Downloading, null);


                // A missing setting becomes "None Found!", which lacks "MockServer" and so selects
                // the real path.
                string serverAddress = ConfigurationManager.AppSettings["UpdateServer"] ?? "None Found!";
                if (serverAddress.Contains("MockServer"))
                {
                    // We're using the Mock Server (we're just copying a file)
                    Logging.Info($"Using Mock Updater Database to download...");
                    FileDownload_MOCK();
                }
                else
                {
                    // We're using a real Server...
                    Logging.Info($"Using a REAL updater database to download...");
                    FileDownload_Real();
                }

                // The mock path has already set the flag synchronously, so this wait matters for
                // the real path's event-driven completion.
                while (!_hasFinishedDownloading)
                    Thread.Sleep(1);
            }
            else
            {
                Logging.Warning("Internet Access Not Present");
                UpdateSettingsFile(StatusValue.DownloadFailed, "Internet Access Not Present");
            }
        }

        /// <summary>
        /// Written only by the two handlers below.
        /// </summary>
        private bool _hasFinishedDownloading;

        private void DownloaderFileDownloadSucceeded(object sender, EventArgs e)
        {
            UpdateSettingsFile(StatusValue.Downloaded, null);
            _hasFinishedDownloading = true;
        }

        private void DownloaderFileDownloadFailed(object sender, DownloadFailedEventArgs e)
        {
            UpdateSettingsFile(StatusValue.DownloadFailed, e.Exception.Message);
            _hasFinishedDownloading = true;
        }

        #region FileDownload Methods

        private void FileDownload_Real()
        {
            // The using block disposes the downloader only after the polling loop sees IsRunning
            // turn false.
            using (var fileDownload = new FileDownload(ProductUpdate.DownloadUrl.ToString()))
            {
                fileDownload.FileDownloadFailed += DownloaderFileDownloadFailed;
                fileDownload.FileDownloadSucceeded += DownloaderFileDownloadSucceeded;
                fileDownload.Start();

                while (fileDownload.IsRunning)
                {
                    // While Stop is true, Stop is requested on the downloader every 500 ms until
                    // it stops running.
                    if (Stop) fileDownload.Stop();
                    Thread.Sleep(500);
                }
            }
        }

        private void FileDownload_MOCK()
        {
            try
            {
                var sourceFile = ProductUpdate.DownloadUrl.LocalPath;
                var targetFile = System.IO.Path.Combine(GetInstallerDownloadFolder(), System.IO.Path.GetFileName(sourceFile));

                if (System.IO.File.Exists(sourceFile))
                {
                    Logging.Info($"Copying Source file [{sourceFile}] to target [{targetFile}]");
                    // Overwrite is true, so an earlier copy with the same name is replaced.
                    System.IO.File.Copy(sourceFile, targetFile, true);
                    DownloaderFileDownloadSucceeded(this, null);
                }
                else
                {
                    Logging.Info($"Source file [{sourceFile}] does not exist!");
                    DownloaderFileDownloadFailed(this, new DownloadFailedEventArgs(new System.IO.FileNotFoundException($"Source file [{sourceFile}] does not exist!", sourceFile)));
                }

            }
            catch (Exception e)
            {
                // Any exception from the path lookup or the copy is reported as a failure, which
                // still sets the flag that DoWork waits on.
                var downloadFailedEventArgs = new DownloadFailedEventArgs(e);
                Logging.Info($"File.Copy threw exception: {downloadFailedEventArgs}");
                DownloaderFileDownloadFailed(this, downloadFailedEventArgs);
            }
        }

        #endregion
    }
}
