/*
 * Drives update downloads through Windows BITS. A job is created, or an existing one is found by
 * display name, then configured from DownloadOptions, stored in DownloadJob and resumed, with this
 * object registered as the job's notification callback. BITS then calls JobModification and
 * JobError, which translate job states into DownloadStateChanged events, and exceptions anywhere
 * become ERROR events carrying a DownloadError. Progress polling runs on a background task reading
 * DownloadJob and _tokenSource, both reset when the job finishes, fails or is cancelled. The job
 * description holds the target version so a leftover job can be judged stale.
 */
using BITSReference5_0;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace TorroTro.DownloadUpdates.BITS
{
    /// <exclude />
    internal class BitsManager : IBitsManager, IDisposable
    {
        /// <summary>
        /// COM BITS manager used to create and enumerate jobs; set to null on Dispose.
        /// </summary>
        internal BackgroundCopyManager5_0 DownloadManager { get; set; }
        
        /// <summary>
        /// The job currently tracked: set only after configuration succeeds, and cleared on
        /// completion, error, cancel or dispose. The polling loop stops once it is null.
        /// </summary>
        internal IBackgroundCopyJob DownloadJob { get; set; }
        /// <summary>
        /// Cancels the progress polling task; replaced each time monitoring starts and nulled when
        /// the job completes or fails.
        /// </summary>
        internal CancellationTokenSource _tokenSource;
        /// <summary>
        /// Last percentage reported. It is written by the polling task and by the cancel and
        /// completion paths on other threads, hence volatile.
        /// </summary>
        internal volatile int _percentDownloaded;

        public event EventHandler<DownloadStateArgs> DownloadStateChanged;
        internal virtual void OnDownloadStateChanged(DownloadStateArgs e)
        {
            DownloadStateChanged?.Invoke(this, e);
        }

        /// <exclude />
        internal BitsManager()
        {
            // Instantiating the COM class here means construction fails if the BITS manager object
            // cannot be created.
            DownloadManager = new BackgroundCopyManager5_0Class();
        }

        //Should return true if the download starts
        public bool DownloadFile(DownloadSettings settings, IProgress<int> downloadProgress)
        {
            // Returns true only when the job was created, configured and resumed. Any exception
            // raises an ERROR event and cancels the partly built job, returning false.
            bool success = false;
            IBackgroundCopyJob job = null;

            try
            {
                var jobGuid = new GUID();
                DownloadManager.CreateJob(settings.DownloadName, BG_JOB_TYPE.BG_JOB_TYPE_DOWNLOAD, ref jobGuid, out job);
                // The response's DownloadLink must be non-null; otherwise this throws and the
                // catch below reports and cancels.
                job?.AddFile(settings.Response.DownloadLink.AbsoluteUri, settings.DownloadFileName);
                // Null when the job does not expose IBackgroundCopyJob5; the cost-flag setting is
                // then skipped.
                var job5 = job as IBackgroundCopyJob5;

                if (StartJobUsingDownloadPreferences(job, job5, settings))
                {
                    // Monitoring starts only after DownloadJob has been set by the preceding call,
                    // which the polling loop depends on.
                    StartMonitoringDownloadProgress(downloadProgress);
                    success = true;
                }
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, job);

                CancelJob(job);
            }

            return success;
        }

        public bool ResumedExistingDownload(IBackgroundCopyJob job, DownloadSettings settings, IProgress<int> downloadProgress)
        {
            // A stale leftover job is cancelled and false returned, so the caller can start a
            // fresh download.
            if (!JobIsLatestVersion(job, settings))
            {
                CancelJob(job);

                return false;
            }

            // A job fully transferred in an earlier session is completed now and reported COMPLETE
            // without being resumed. If completion fails, the job is cancelled and false is
            // returned.
            if (IsJobStateTransferred(job))
            {
                try
                {
                    job.Complete();
                }
                catch
                {
                    CancelJob(job);
                    return false;
                }

                // Job was complete and sitting around from a previous session.
                // Just treat it like a new download - congrats, it's done!
                OnDownloadStateChanged(new DownloadStateArgs(DownloadState.COMPLETE, null));
                return true;
            }

            var job5 = job as IBackgroundCopyJob5;
            // Otherwise the leftover job is reconfigured with the current options and resumed like
            // a new one.
            if (!StartJobUsingDownloadPreferences(job, job5, settings)) return false;

            StartMonitoringDownloadProgress(downloadProgress);
            return true;
        }

        public bool IsJobStateTransferred(IBackgroundCopyJob job)
        {
            // GetJobState reports ERROR when the state cannot be read, so an unreadable job counts
            // as not transferred.
            return GetJobState(job) == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED;
        }

        public void CancelDownload()
        {
            // Polling stops first, then the BITS job is cancelled. Cancel failures surface as
            // ERROR events, and DownloadJob is cleared regardless.
            _tokenSource?.Cancel();
            _percentDownloaded = 0;

            CancelJob(DownloadJob);
            DownloadJob = null;
        }

        public void SuspendDownload()
        {
            try
            {
                // No-op when no job is tracked; failures become ERROR events instead of
                // exceptions.
                DownloadJob?.Suspend();
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, DownloadJob);
            }
        }

        public void ResumeDownload()
        {
            try
            {
                DownloadJob?.Resume();
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, DownloadJob);
            }
        }

        /// <summary>
        /// Builds a DownloadError from the job's own BITS error when the job is in an error state,
        /// else from the supplied error. Without either, it uses the exception chain.
        /// </summary>
        internal DownloadError CreateDownloadError(IBackgroundCopyJob job, IBackgroundCopyError error, Exception exception)
        {
            int errorCode = 0;
            var description = string.Empty;
            var downloadError = DownloadErrorCodes.NoError;
            var errorContext = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_NONE;

            try
            {
                // A job in ERROR or TRANSIENT_ERROR state supplies its own error object,
                // overriding the error argument.
                if (job != null && (GetJobState(job) == BG_JOB_STATE.BG_JOB_STATE_ERROR || GetJobState(job) == BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR))
                {
                    job.GetError(out error);
                }

                if (error != null)
                {
                    error.GetError(out errorContext, out errorCode);
                    // The error description is requested in the current UI culture's locale.
                    var localeId = (uint)CultureInfo.CurrentUICulture.LCID;
                    error.GetErrorDescription(localeId, out description);
                }

                // With no BITS error the result is UnknownError, built from the innermost
                // exception: a wrapper around an inner exception yields the inner one's message
                // and HResult.
                if (error == null)
                {
                    downloadError = DownloadErrorCodes.UnknownError;
                    if (exception != null)
                    {
                        Exception cause = exception;
                        while (cause.InnerException != null)
                        {
                            cause = cause.InnerException;
                        }

                        description = cause.Message ?? string.Empty;

                        if (errorCode == 0)
                        {
                            errorCode = cause.HResult;
                        }
                    }

                    return new DownloadError(downloadError, errorCode, description);
                }
            }
            catch (Exception ex)
            {
                // It is very possible at this point that we have the wrong job/error to obtain information from - we do our best
                errorContext = BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_UNKNOWN;
                // Reading error details failed, so the context is UNKNOWN and the switch yields
                // UnknownError; the inner exception's message is preferred when present.
                description = "Exception thrown while getting error information:" + Environment.NewLine + (ex.InnerException?.Message ?? ex.Message);
            }

            // Maps where BITS saw the error to a DownloadErrorCodes value; contexts not listed,
            // including NONE, become DownloadApiError.
            switch (errorContext)
            {
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_UNKNOWN:
                    {
                        downloadError = DownloadErrorCodes.UnknownError;
                        break;
                    }
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_LOCAL_FILE:
                    {
                        downloadError = DownloadErrorCodes.DownloadLocalFileError;
                        break;
                    }
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_FILE:
                    {
                        downloadError = DownloadErrorCodes.DownloadRemoteFileError;
                        break;
                    }
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_REMOTE_APPLICATION:
                    {
                        downloadError = DownloadErrorCodes.DownloadServerConnectionError;
                        break;
                    }
                case BG_ERROR_CONTEXT.BG_ERROR_CONTEXT_GENERAL_TRANSPORT:
                    {
                        // Among general transport errors, one specific HRESULT is reported as
                        // MeteredConnectionError; every other code is DownloadApiError.
                        downloadError = errorCode == unchecked((int)0x80190193) ? DownloadErrorCodes.MeteredConnectionError : DownloadErrorCodes.DownloadApiError;
                        break;
                    }
                default:
                    {
                        downloadError = DownloadErrorCodes.DownloadApiError;
                        break;
                    }
            }

            return new DownloadError(downloadError, errorCode, description);
        }

        internal bool ShouldMonitorDownloadProgress()
        {
            // Polling continues while a job is tracked and not transferred, failed, cancelled or
            // acknowledged; suspended and transient-error jobs keep being polled.
            if (DownloadJob == null) return false;

            var jobState = GetJobState(DownloadJob);

            return jobState != BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED &&
                   jobState != BG_JOB_STATE.BG_JOB_STATE_ERROR &&
                   jobState != BG_JOB_STATE.BG_JOB_STATE_CANCELLED &&
                   jobState != BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED;
        }

        internal async Task GetPercentDownloadProgressAsync(IProgress<int> progress)
        {
            // Runs on the thread pool, polling every 50 ms until the job ends, the token is
            // cancelled, progress is null, or reading progress throws.
            await Task.Run(() =>
                {
                    while (DownloadJob != null && ShouldMonitorDownloadProgress())
                    {
                        var jobState = GetJobState(DownloadJob);

                        if (progress == null
                            || _tokenSource == null
                            || _tokenSource.IsCancellationRequested
                            || jobState == BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED
                            || jobState == BG_JOB_STATE.BG_JOB_STATE_CANCELLED
                            || jobState == BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED
                            || jobState == BG_JOB_STATE.BG_JOB_STATE_ERROR)
                        {
                            break;
                        }

                        try
                        {
                            DownloadJob.GetProgress(out var progressCount);
                            // Bytes transferred over total, truncated: 1,500 of 4,000 bytes gives
                            // 37.5, reported as 37.
                            var percentDownloaded = ((double)progressCount.BytesTransferred / progressCount.BytesTotal) * 100;
                            _percentDownloaded = (int)percentDownloaded;
                            progress?.Report(_percentDownloaded);
                            Thread.Sleep(50);
                        }
                        catch
                        {
                            break;
                        }
                    }
                }
            );

            // A final report after the loop delivers the last value, which can be 100 when the
            // completion path set it before the loop ended.
            progress?.Report(_percentDownloaded);
        }

        /// <summary>
        /// Returns the first BITS job whose display name equals jobName exactly. It returns null
        /// for an empty name, no match, or an enumeration error, and an error also raises an ERROR
        /// event.
        /// </summary>
        public IBackgroundCopyJob AnyPreExistingDownloadJobs(string jobName)
        {
            if (string.IsNullOrEmpty(jobName))
            {
                return null;
            }

            //Find any BITS jobs that already exist - just continue if error thrown.
            try
            {
                DownloadManager.EnumJobs(/*dwFlags*/ 0, out var jobs);
                if (jobs == null) return null;

                uint fetchedJobs;
                do
                {
                    // Jobs are fetched one at a time until the enumerator returns none.
                    jobs.Next(1, out var job, out fetchedJobs);
                    if (fetchedJobs > 0)
                    {
                        job.GetDisplayName(out var displayName);
                        if (displayName != null && displayName.Equals(jobName))
                        {
                            return job;
                        }
                    }
                } while (fetchedJobs > 0);
            }
            catch(Exception ex)
            {
                NotifyClientOfException(ex, null);
            }

            return null;
        }

        /// <summary>
        /// A job is stale when its description does not parse as a version, or names a version
        /// below the response's NextVersion. Equal or higher counts as latest: description "1.2"
        /// with NextVersion 1.3 is stale.
        /// </summary>
        internal bool JobIsLatestVersion(IBackgroundCopyJob job, DownloadSettings settings)
        {
            var isLatest = true;
            try
            {
                job.GetDescription(out var jobDescription);
                var jobVersion = new Version(jobDescription);
                if (jobVersion != null && settings.Response.NextVersion.CompareTo(jobVersion) > 0)
                {
                    isLatest = false;
                }
            }
            catch
            {
                isLatest = false;
            }

            return isLatest;
        }

        internal void StartMonitoringDownloadProgress(IProgress<int> downloadProgress)
        {
            // No progress sink means no polling task at all.
            if (downloadProgress == null) return;

            _percentDownloaded = 0;
            _tokenSource = new CancellationTokenSource(); // Create a new token to use
            var token = _tokenSource.Token;

            // The polling task is started without being awaited. The token only prevents it from
            // starting if cancelled first, while the loop itself checks IsCancellationRequested.
            Task.Run(() => GetPercentDownloadProgressAsync(downloadProgress), token);
        }

        /// <summary>
        /// Applies the options to the job, stores it as DownloadJob and resumes it. Any
        /// configuration failure raises an ERROR event, cancels the job and returns false without
        /// storing it.
        /// </summary>
        internal bool StartJobUsingDownloadPreferences(IBackgroundCopyJob job, IBackgroundCopyJob5 job5, DownloadSettings settings)
        {
            try
            {
                var options = settings.Options;

                if (options.DisableAutomaticRetry)
                    job.SetNoProgressTimeout(0);

                // An empty proxy list lets BITS autodetect; otherwise the list overrides
                // detection, with an empty bypass list.
                if (string.IsNullOrEmpty(options.ProxyList))
                    job.SetProxySettings(BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_AUTODETECT, null, null);
                else
                    job.SetProxySettings(BG_JOB_PROXY_USAGE.BG_JOB_PROXY_USAGE_OVERRIDE, options.ProxyList, string.Empty);

                if (job5 != null)
                {
                    // The cost flags differ by whether metered connections are allowed.
                    var useMeteredNetwork = new BITS_JOB_PROPERTY_VALUE
                    {
                        Dword = options.AllowDownloadingOverMeteredConnection
                            ? 0x800000FF
                            : 0x80000021
                    };

                    job5.SetProperty(BITS_JOB_PROPERTY_ID.BITS_JOB_PROPERTY_ID_COST_FLAGS, useMeteredNetwork);
                }

                job.SetPriority(options.HighPriority ? BG_JOB_PRIORITY.BG_JOB_PRIORITY_FOREGROUND : BG_JOB_PRIORITY.BG_JOB_PRIORITY_LOW);
                // The target version stored as the description is what JobIsLatestVersion later
                // compares against for leftover jobs.
                job.SetDescription(settings.Response.NextVersion.ToString());
                job.SetNotifyFlags(10u);
                // Registers this object so BITS calls the callback methods below for this job.
                job.SetNotifyInterface(this);
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, job);
                CancelJob(job);
                return false;
            }

            DownloadJob = job;
            // BITS jobs begin suspended, so resuming here is what starts the transfer.
            ResumeDownload();
            return true;
        }

        public void JobModification(IBackgroundCopyJob job, uint reserved)
        {
            // Translates each job state change into a DownloadState event. The ERROR state is not
            // handled here; JobError reports failures.
            var jobState = GetJobState(job);
            switch (jobState)
            {
                case BG_JOB_STATE.BG_JOB_STATE_CANCELLED:
                    OnDownloadStateChanged(new DownloadStateArgs(DownloadState.CANCELED, null));
                    break;

                case BG_JOB_STATE.BG_JOB_STATE_QUEUED:
                    OnDownloadStateChanged(new DownloadStateArgs(DownloadState.DOWNLOADING, null));
                    break;

                case BG_JOB_STATE.BG_JOB_STATE_CONNECTING:
                    OnDownloadStateChanged(new DownloadStateArgs(DownloadState.DOWNLOADING, null));
                    break;

                case BG_JOB_STATE.BG_JOB_STATE_SUSPENDED:
                    OnDownloadStateChanged(new DownloadStateArgs(DownloadState.PAUSED, null));
                    break;

                case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRED:
					// Transferred files become usable only after Complete; a failure is reported,
					// but tracking is still torn down.
					var success = false;
	                try
	                {
	                    job.Complete();
						success = true;
	                }
	                catch (Exception ex)
	                {
		                // Notify client that an exception was thrown, but still proceed because
						// invoking the DownloadComplete event is extremely critical.
						NotifyClientOfException(ex, job);
	                }

	                // Tracking and polling are cleared before the COMPLETE event is raised.
	                _percentDownloaded = 100; // Done downloading;
                    _tokenSource?.Cancel();
	                _tokenSource = null;
                    DownloadJob = null;

					if (success)
					{
						OnDownloadStateChanged(new DownloadStateArgs(DownloadState.COMPLETE, null));
					}
					else
					{
						// A job that could not be completed is cancelled instead of being reported
						// COMPLETE.
						CancelJob(job);
					}
                    break;

                case BG_JOB_STATE.BG_JOB_STATE_TRANSFERRING:
                    OnDownloadStateChanged(new DownloadStateArgs(DownloadState.DOWNLOADING, null));
                    break;

                case BG_JOB_STATE.BG_JOB_STATE_ACKNOWLEDGED:
                case BG_JOB_STATE.BG_JOB_STATE_TRANSIENT_ERROR:
                    OnDownloadStateChanged(new DownloadStateArgs(DownloadState.IDLE, null));
                    break;
            }
        }

        /// <summary>
        /// Left empty: completion is handled through JobModification's TRANSFERRED case.
        /// </summary>
        public void JobTransferred(IBackgroundCopyJob job)
        {
            
        }

        public void JobError(IBackgroundCopyJob job, IBackgroundCopyError error)
        {
            // Hang on to this error info, we'll wait for the client to call back with BITS Errors.
            // Otherwise we'd lose the error info once we cancel the job.
            DownloadError downloadError = CreateDownloadError(job, error, null);

            OnDownloadStateChanged(new DownloadStateArgs(DownloadState.ERROR, downloadError));

            // After the ERROR event the job is cancelled, and polling and tracking are reset, so a
            // later DownloadFile starts clean.
            CancelJob(job);
            _tokenSource?.Cancel();
            _tokenSource = null;
            DownloadJob = null;
        }

        public void FileTransferred(IBackgroundCopyJob job, IBackgroundCopyFile file)
        {
        }

        /// <summary>
        /// Raises an ERROR event built from the exception; a job, when given, may contribute its
        /// own BITS error details.
        /// </summary>
        internal void NotifyClientOfException(Exception ex, IBackgroundCopyJob job)
        {
            DownloadError downloadError = CreateDownloadError(job, null, ex);
            OnDownloadStateChanged(new DownloadStateArgs(DownloadState.ERROR, downloadError));
        }

        private BG_JOB_STATE GetJobState(IBackgroundCopyJob job)
        {
            // Defaults to ERROR so a null job or a failed state query reads as an error state.
            var jobState = BG_JOB_STATE.BG_JOB_STATE_ERROR;
            try 
            {
                job?.GetState(out jobState);
            }
            catch { }
            return jobState;
        }

        private void CancelJob(IBackgroundCopyJob job)
        {
            try
            {
                // Cancel failures are reported as ERROR events, never thrown.
                job?.Cancel();
            }
            catch (Exception ex)
            {
                NotifyClientOfException(ex, job);
            }
        }

        #region IDisposable Support
        private bool _disposedValue; // To detect redundant calls

        /// <exclude />
        protected virtual void Dispose(bool disposing)
        {
            // Only drops references to the job and manager; the BITS job itself is neither
            // cancelled nor completed here.
            if (!_disposedValue)
            {
                DownloadJob = null;
                DownloadManager = null;

                _disposedValue = true;
            }
        }

        // This code added to correctly implement the disposable pattern.
        /// <exclude />
        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
