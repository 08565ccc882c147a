/*
 * Drives the update flow: it checks a server for an update response, downloads the installer
 * through a wrapper from a factory, verifies the file hash, and launches the installer. Check and
 * install wrap selected lower-level exceptions in the library's own exception types.
 * StartDownloadAsync stores the expected hash and target path in fields that the download-finished
 * handler reads later, so only one download is tracked at a time. Outcomes arrive through the
 * DownloadCompleted and DownloadError events, and each outcome detaches the current wrapper.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using TorroTro.CheckForUpdates;
using TorroTro.DownloadUpdates;
using TorroTro.Utilities;

namespace TorroTro
{
    public class Updater : IUpdater
    {
        /// <summary>
        /// Collaborators are internal and writable, so code in the same assembly can replace them
        /// after construction.
        /// </summary>
        internal ICheckForUpdatesWrapperFactory _checkForUpdatesWrapperFactory;
        internal IHashUtility _hashUtility;
        internal IFile _fileHelper;
        internal IProcess _process;
        /// <summary>
        /// Both are set by StartDownloadAsync and read by HandleDownloadFinished; a later start
        /// overwrites them.
        /// </summary>
        internal string _fileHashCode;
        internal string _downloadFileName;
        internal IDownloadWrapperFactory DownloadWrapperFactoryImpl { get; set; }
        /// <summary>
        /// Null before the first start and after any cleanup, which is why cancel, pause and resume
        /// use null-conditional calls.
        /// </summary>
        internal IDownloadWrapper DownloadWrapper { get; set; }

        public Updater()
        {
            _checkForUpdatesWrapperFactory = new CheckForUpdatesWrapperFactory();
            _process = new ProcessWrapper();
            _fileHelper = new File();
            // The hash utility shares the same file helper and hashes with SHA-256.
            _hashUtility = new HashUtility(_fileHelper, new SHA256HashAlgorithmFactory());
            DownloadWrapperFactoryImpl = new DownloadWrapperFactory();
        }

        public async Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo)
        {
            return await CheckForUpdatesAsync(productInfo, CancellationToken.None);
        }

        public async Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo, CancellationToken cancellationToken)
        {
            try
            {
                Uri serverUri = productInfo.ServerEnvironment.GetServerUri();
                // A new check wrapper is created for the server URI on every call, and the same
                // URI is passed along with the request.
                return await _checkForUpdatesWrapperFactory.Create(serverUri).SendCheckForUpdatesRequestAsync(productInfo, cancellationToken, serverUri);
            }
            catch (Exception e) when (e is HttpRequestException ||
                                      e is System.TimeoutException ||
                                      e is ArgumentNullException ||
                                      e is TaskCanceledException ||
                                      e is CommunicationException)
            {
                // Only the listed exception types are wrapped; any other exception propagates
                // unchanged.
                throw new CheckForUpdatesException("Error occurred while checking for updates.", e);
            }
        }

        /// <summary>
        /// Asynchronously installs the product based on the location of the installer sent in the options
        /// Uses the default None InstallOptions for installing the product
        /// </summary>
        public async Task InstallUpdateAsync(DownloadResult options)
        {
            // Runs the synchronous install on a thread-pool thread, so its exceptions fault the
            // returned task.
            await Task.Run(() => InstallUpdate(options, InstallOptions.None));
        }

        /// <summary>
        /// Asynchronously installs the product based on the location of the installer sent in the options.
        /// </summary>
        /// <param name="installOptions">Defines the command line options for the installed product. Uses default behavior if null.</param>
        public async Task InstallUpdateAsync(DownloadResult options, InstallOptions installOptions)
        {
            await Task.Run(() => InstallUpdate(options, installOptions));
        }

        /// <summary>
        /// Installs the product using the default None InstallOptions.
        /// </summary>
        public void InstallUpdate(DownloadResult options)
        {
            InstallUpdate(options, InstallOptions.None);
        }

        /// <summary>
        /// Installs the product based on the location of the installer sent in the options.
        /// </summary>
        /// <param name="installOptions">Defines the command line options for the installed product. Uses default behavior if null.</param>
        public void InstallUpdate(DownloadResult options, InstallOptions installOptions)
        {
            try
            {
                // The hash is checked before anything starts, so a file whose hash does not match
                // is never launched and the failure is reported as UnableToInstallUpdateException.
                _hashUtility.AssertFileHasExpectedHash(options.InstallerPath, options.FileHashCode);

                var startInfo = new ProcessStartInfo
                {
                    FileName = options.InstallerPath,
                    CreateNoWindow = true,
                    Arguments = (installOptions ?? InstallOptions.None).ToString(),
                    UseShellExecute = true
                };
                // The returned Process is not waited on, so the method returns once the installer
                // is launched, not when it finishes.
                _process.Start(startInfo);
            }
            catch (Exception e) when (e is FileNotFoundException ||
                                      e is ObjectDisposedException ||
                                      e is ArgumentNullException ||
                                      e is InvalidHashException ||
                                      e is System.ComponentModel.Win32Exception ||
                                      e is InvalidOperationException ||
                                      e is PlatformNotSupportedException)
            {
                throw new UnableToInstallUpdateException("Unable to install update. Please examine the inner exception for more info.", e);
            }
        }

        internal void HandleDownloadError(object sender, DownloadErrorArgs args)
        {
            // Subscribers are told first, then the wrapper's handlers are removed so it cannot
            // report again.
            OnDownloadError(args);
            CleanupDownloadApi();
        }

        internal void HandleDownloadFinished(object sender, EventArgs e)
        {
            try
            {
                // The file is checked again after transfer using the hash and path saved by
                // StartDownloadAsync.
                _hashUtility.AssertFileHasExpectedHash(_downloadFileName, _fileHashCode);
            }
            catch (InvalidHashException ex)
            {
                // A mismatch becomes an InvalidHashcodeError with API code 0 and the exception's
                // message, and no completion is raised.
                var errorObj = new DownloadError(DownloadErrorCodes.InvalidHashcodeError, 0, ex.Message);
                OnDownloadError(new DownloadErrorArgs(errorObj));
                CleanupDownloadApi();
                return;
            }

            var result = new DownloadResult(_downloadFileName, _fileHashCode);
            var downloadCompletedArgs = new DownloadCompletedArgs
            {
                Result = result
            };
            OnDownloadCompleted(downloadCompletedArgs);
            CleanupDownloadApi();
        }

        public event EventHandler<DownloadCompletedArgs> DownloadCompleted;
        internal virtual void OnDownloadCompleted(DownloadCompletedArgs args)
        {
            DownloadCompleted?.Invoke(this, args);
        }

        public event EventHandler<DownloadErrorArgs> DownloadError;
        internal virtual void OnDownloadError(DownloadErrorArgs args)
        {
            DownloadError?.Invoke(this, args);
        }

        public async Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse, IProgress<int> downloadProgress)
        {
            // The whole body runs on a thread-pool thread. It returns false when API setup fails
            // (after raising DownloadError) and also when a verified file is already present
            // (after raising DownloadCompleted). Otherwise it returns the wrapper's result.
            return await Task.Run(() =>
            {
                // Check for API availability
                try
                {
                    // Creates a new wrapper and attaches handlers on every call, after detaching any
                    // wrapper that is still active.
                    InitializeDownloadApi();
                }
                catch (Exception e)
                {
                    // Drill down to the lowest level exception type
                    // and report its HRESULT and message.
                    while (e.InnerException != null)
                    {
                        e = e.InnerException;
                    }
                    // For a chain of wrapped exceptions, only the innermost exception's HResult
                    // and message are reported, under DownloadApiError.
                    var error = new DownloadError(DownloadErrorCodes.DownloadApiError, e.HResult, e.Message ?? "");
                    var errorArgs = new DownloadErrorArgs(error);
                    OnDownloadError(errorArgs);
                    return false;
                }

                // Throws ArgumentException if the response is missing required fields, before any
                // state is recorded; the new wrapper is detached and the exception faults the
                // returned task.
                DownloadSettings downloadSettings;
                try
                {
                    downloadSettings = new DownloadSettings(downloadOptions, updateResponse);
                }
                catch
                {
                    CleanupDownloadApi();
                    throw;
                }
                // The hash is recorded only after validation passes, so a rejected response leaves
                // the previous values in place.
                _fileHashCode = updateResponse.FileHashCode;

                string downloadName = GetDownloadName(updateResponse.Product);
                // Example: product "Foo" gives "FooUpdate", and a link path ending "/setup.msi"
                // gives "FooUpdate.msi" inside DownloadLocation.
                _downloadFileName = GetDownloadFileName(downloadName, downloadOptions.DownloadLocation, updateResponse.DownloadLink.AbsolutePath);

                // A file already at the target path with the expected hash completes at once, with
                // no transfer.
                if (HasFileBeenDownloaded(_downloadFileName, _fileHashCode))
                {
                    var result = new DownloadResult(_downloadFileName, _fileHashCode);
                    var downloadCompletedArgs = new DownloadCompletedArgs
                    {
                        Result = result
                    };
                    OnDownloadCompleted(downloadCompletedArgs);

                    // Already downloaded it! No need to download it again.
                    CleanupDownloadApi();
                    // False here does not mean failure; completion has already been raised.
                    return false;
                }

                // The BITS wrapper looks up an earlier job by this name, so each product has one
                // resumable job name.
                downloadSettings.DownloadName = downloadName;
                downloadSettings.DownloadFileName = _downloadFileName;

                // Success or failure is reported later through the wrapper's events, which
                // HandleDownloadFinished and HandleDownloadError handle.
                return DownloadWrapper.DownloadFile(downloadSettings, downloadProgress);
            });
        }

        public async Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse)
        {
            return await StartDownloadAsync(downloadOptions, updateResponse, null);
        }

        public void CancelDownloadingUpdate()
        {
            // After cancelling, the handlers are removed, so any later event from that wrapper
            // does not reach this Updater's events.
            DownloadWrapper?.CancelDownload();
            CleanupDownloadApi();
        }

        public void PauseDownloadingUpdate()
        {
            // Pause and resume do nothing when no download wrapper is active.
            DownloadWrapper?.PauseDownload();
        }
        public void ResumeDownloadingUpdate()
        {
            DownloadWrapper?.ResumeDownload();
        }

        private void InitializeDownloadApi()
        {
            // Cleaning up first leaves at most one wrapper with handlers attached. If the factory
            // then throws, DownloadWrapper stays null.
            CleanupDownloadApi();
            DownloadWrapper = DownloadWrapperFactoryImpl.CreateDownloadWrapper();

            DownloadWrapper.DownloadFinished += HandleDownloadFinished;
            DownloadWrapper.DownloadErrorOccurred += HandleDownloadError;
        }

        private void CleanupDownloadApi()
        {
            // Removes both handlers and drops the reference; calling it with no active wrapper
            // does nothing.
            if (DownloadWrapper != null)
            {
                DownloadWrapper.DownloadFinished -= HandleDownloadFinished;
                DownloadWrapper.DownloadErrorOccurred -= HandleDownloadError;
                DownloadWrapper = null;
            }
        }

        internal string GetDownloadName(string productName)
        {
            // Example: "Foo" becomes "FooUpdate".
            return productName + "Update";
        }

        internal string GetDownloadFileName(string downloadName, string folder, string url)
        {
            // The extension comes from the URL path; a path without one gives an empty extension,
            // so the file name is just the download name.
            string ext = Path.GetExtension(url);
            string tempFileName = downloadName + ext;
            return Path.Combine(folder, tempFileName);
        }

        internal bool HasFileBeenDownloaded(string downloadFileName, string fileHashCode)
        {
            // Returns true only when the file exists and the hash check succeeds; any exception
            // from the check counts as not downloaded.
            if (_fileHelper.Exists(downloadFileName))
            {
                try
                {
                    _hashUtility.AssertFileHasExpectedHash(downloadFileName, fileHashCode);
                }
                catch
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }
}
