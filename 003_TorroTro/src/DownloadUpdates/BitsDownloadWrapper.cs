/*
 * Adapts a BITS manager to the IDownloadWrapper events that Updater listens to. The constructor
 * subscribes to the manager's state changes. ERROR and COMPLETE are turned into
 * DownloadErrorOccurred and DownloadFinished, and every other state is ignored. Download, cancel,
 * pause and resume calls go straight to the manager. Dispose only detaches the state-change
 * handler.
 */
using System;
using TorroTro.DownloadUpdates.BITS;

namespace TorroTro.DownloadUpdates
{
    /// <summary>
    /// Handles the DownloadStateChanged event from BITS, and wraps the event.
    /// </summary>
    internal class BitsDownloadWrapper : IDownloadWrapper, IDisposable
    {
        internal IBitsManager Manager { get; set; }

        // To detect multiple calls
        private bool disposedValue = false;

        /// <summary>
        /// Subscribing here means the wrapper reports events from the first call onward. Without
        /// the subscription, Updater would never see completion or failure.
        /// </summary>
        internal BitsDownloadWrapper()
        {
            Manager = new BitsManager();
            Manager.DownloadStateChanged += HandleDownloadStateChanged;
        }

        public event EventHandler DownloadFinished;

        internal virtual void OnDownloadFinished()
        {
            DownloadFinished?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler<DownloadErrorArgs> DownloadErrorOccurred;

        internal virtual void OnDownloadError(DownloadErrorArgs args)
        {
            DownloadErrorOccurred?.Invoke(this, args);
        }

        public bool DownloadFile(DownloadSettings downloadSettings, IProgress<int> downloadProgress)
        {
            bool success;

            // A job found under DownloadName is offered to the manager for resuming. If the
            // manager resumes it, the result is true only when the job had not already reached the
            // transferred state. If no job is found, or the resume is declined, a fresh download
            // starts and its result is returned.
            var job = Manager.AnyPreExistingDownloadJobs(downloadSettings.DownloadName);
            if (job != null)
            {
                success = !Manager.IsJobStateTransferred(job);
                if (Manager.ResumedExistingDownload(job, downloadSettings, downloadProgress))
                {
                    return success;
                }
            }

            success = Manager.DownloadFile(downloadSettings, downloadProgress);

            return success;
        }

        public void CancelDownload()
        {
            Manager.CancelDownload();
        }

        public void PauseDownload()
        {
            Manager.SuspendDownload();
        }

        public void ResumeDownload()
        {
            Manager.ResumeDownload();
        }

        internal void HandleDownloadStateChanged(Object sender, DownloadStateArgs args)
        {
            // Only ERROR and COMPLETE reach listeners; all other states end the switch without
            // raising anything.
            switch (args.State)
            {
                case DownloadState.ERROR:
                    {
                        // For ERROR, DownloadStateArgs guarantees DownloadError is non-null, so
                        // listeners always receive an error object.
                        var errorArgs = new DownloadErrorArgs(args.DownloadError);
                        OnDownloadError(errorArgs);
                        break;
                    }
                case DownloadState.COMPLETE:
                    {
                        OnDownloadFinished();
                        break;
                    }
            }
        }

        /// <summary>
        /// disposedValue makes a repeated Dispose do nothing. The handler is removed only on the
        /// disposing path, not from a finalizer.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    Manager.DownloadStateChanged -= HandleDownloadStateChanged;
                }
                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

}
