using System;

namespace TorroTro.DownloadUpdates
{
    /// <summary>
    /// Download transport contract. A false return from DownloadFile means the download never
    /// started, and DownloadErrorOccurred is the only path for later failures.
    /// </summary>
    internal interface IDownloadWrapper
    {
		/// <summary>
		/// Called when a successful download is completed.
		/// </summary>
        event EventHandler DownloadFinished;

		/// <summary>
		/// Called when a there is an error during download.
		/// </summary>
        event EventHandler<DownloadErrorArgs> DownloadErrorOccurred;

		/// <summary>
		/// Returns true if the download has started, and false if it didn't
		/// </summary>
		/// <param name="downloadSettings"></param>
		/// <param name="downloadProgress"></param>
		/// <returns></returns>
		bool DownloadFile(DownloadSettings downloadSettings, IProgress<int> downloadProgress);

		/// <summary>
		/// Cancels a download.
		/// </summary>
		void CancelDownload();

		/// <summary>
		/// Pauses a download.
		/// </summary>
        void PauseDownload();

		/// <summary>
		/// Resumes a paused download.
		/// </summary>
        void ResumeDownload();
    }
}
