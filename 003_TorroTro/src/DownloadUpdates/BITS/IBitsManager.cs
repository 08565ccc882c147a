using BITSReference5_0;

namespace TorroTro.DownloadUpdates.BITS
{
    /// <summary>
    /// The manager is also the BITS callback sink, so job state changes reach it directly. It
    /// creates, finds, resumes, pauses and cancels jobs.
    /// </summary>
    internal interface IBitsManager : IBackgroundCopyCallback2
	{
		/// <summary>
		/// Raised for every download state change, errors included.
		/// </summary>
		event System.EventHandler<DownloadStateArgs> DownloadStateChanged;

		/// <summary>
		/// Always adds a new job to BITS.
		/// </summary>
		/// <param name="settings">Settings to be used in the download.</param>
		/// <param name="downloadProgress">A delegate to call when the download percentage has changed.</param>
		/// <returns></returns>
		bool DownloadFile(DownloadSettings settings, System.IProgress<int> downloadProgress);

        /// <summary>
        /// Returns an IBackgroundCopyJob with the specified jobName.
        /// WILL NOT create a new IBackgroundCopyJob if one does not exist.
        /// </summary>
        /// <param name="jobName"></param>
        /// <returns></returns>
        IBackgroundCopyJob AnyPreExistingDownloadJobs(string jobName);

        /// <summary>
		/// Resumes an already existing job, or starts the job if it has not already been started.
		/// </summary>
		bool ResumedExistingDownload(IBackgroundCopyJob job, DownloadSettings settings, System.IProgress<int> downloadProgress);

		/// <summary>
		/// True if the job has finished downloading (Not "Complete" state since we have to complete the
		/// job for it to verify the integrity of the job anyway.)
		/// </summary>
		/// <param name="job"></param>
		/// <returns></returns>
	    bool IsJobStateTransferred(IBackgroundCopyJob job);

		/// <summary>
		/// Pause a download
		/// </summary>
        void SuspendDownload();

		/// <summary>
		/// Resumes an existing job.
		/// </summary>
        void ResumeDownload();

		/// <summary>
		/// Cancels an existing job.
		/// </summary>
        void CancelDownload();

	}
}
