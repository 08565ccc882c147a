/*
 * Internal event data for a download state change. An error object must be present exactly when
 * the state is ERROR, and the constructor enforces this in both directions. BitsDownloadWrapper
 * reads the error from this object only for the ERROR state.
 */
using System;

namespace TorroTro.DownloadUpdates.BITS
{
    internal sealed class DownloadStateArgs : EventArgs
    {
        public DownloadState State { get; }

        public DownloadError DownloadError { get; }

        public DownloadStateArgs(DownloadState state, DownloadError downloadError = null)
        {
            State = state;

            // Do parameter validation based on the state
            if (State == DownloadState.ERROR)
            {
                // ERROR with no error object throws ArgumentNullException. A non-ERROR state with
                // an error object falls to the branch below and throws InvalidOperationException.
                DownloadError = downloadError ?? throw new System.ArgumentNullException(nameof(downloadError));
            }
            else if (downloadError != null)
            {
                // DownloadState is not ERROR, so we got an unnecessary parameter specified
                throw new System.InvalidOperationException(string.Format("Unable to construct " +
                    $"{nameof(DownloadStateArgs)}. " +
                    $"{nameof(downloadError)} can only be specified when {nameof(state)} is {nameof(DownloadState.ERROR)}."));
            }
        }
    }
}
