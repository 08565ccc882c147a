using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorroTro
{
    /// <summary>
    /// Allows interaction with the Check for Updates functionality of the TorroTro client.
    /// See specific enums/class definitions for more details.
    /// </summary>
    public interface IUpdater
    {
		/// <summary>
        /// Starts an asynchronous operation to check for updates for the product.
        /// Attention: The caller must wait for the task to complete to be certain that the
        /// returned value has been computed.
        /// </summary>
        /// <param name="productInfo"></param>
		/// <returns>An UpdateResponse object.</returns>
		Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo);

		/// <summary>
		/// Starts an asynchronous operation to check for updates for the product.
		/// The operation can be cancelled by calling Cancel() on the passed CancellationToken.
		/// Attention: The caller must wait for the task to complete to be certain that the
		/// returned value has been computed.
		/// </summary>
		/// <param name="productInfo"></param>
		/// <param name="cancellationToken"></param>
		/// <returns>An UpdateResponse object.</returns>
        Task<UpdateResponse> CheckForUpdatesAsync(ProductInfo productInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Install or update the product. 
        /// Cannot be called if current process is TorroTro nor can it be called as LocalSystem. 
        /// Will throw InstallUpdatesException if the InstallOptions are invalid
        /// Attention: This method will not ask the user whether they still want to continue with the install/update.
        /// </summary>
        /// <param name="downloadResult"></param>
        void InstallUpdate(DownloadResult downloadResult);
        /// <summary>
        /// Install or update the product asynchronously. 
        /// Cannot be called if current process is TorroTro nor can it be called as LocalSystem. 
        /// Attention: The caller must wait for the task to complete to be certain that the
        /// install/update has been completed.
        /// Attention: This method will not ask the user whether they still want to continue with the install/update.
        /// The client will not be notified if this fails.
        /// </summary>
        /// <param name="downloadResult"></param>
        /// <returns></returns>
        Task InstallUpdateAsync(DownloadResult downloadResult);
        /// <summary>
        /// Installs or updates the product.
        /// Cannot be called if current process is TorroTro nor can it be called as LocalSystem. 
        /// Will throw InstallUpdatesException if the InstallOptions are invalid
        /// </summary>
        /// <param name="downloadResult"></param>
        /// <param name="installOptions"></param>
        void InstallUpdate(DownloadResult downloadResult, InstallOptions installOptions);
        /// <summary>
        /// Installs or updates the product asynchronously.
        /// Cannot be called if current process is TorroTro nor can it be called as LocalSystem. 
        /// Attention: The caller must wait for the task to complete to be certain that the
        /// install/update has been completed
        /// Attention: This method will not ask the user whether they still want to continue with the install/update.
        /// The client will not be notified if this fails.
        /// </summary>
        /// <param name="downloadResult"></param>
        /// <param name="installOptions"></param>
        /// <returns></returns>
        Task InstallUpdateAsync(DownloadResult downloadResult, InstallOptions installOptions);

        /// <summary>
        /// This event is emitted when the update has finished downloading its files.
        /// The call flow is StartDownloadAsync -> DownloadCompleted -> InstallUpdate.
        /// Attention: This method will not ask the user whether they still want to continue with the install/update.
        /// </summary>
        event EventHandler<DownloadCompletedArgs> DownloadCompleted;

        /// <summary>
        /// This event is emitted when the Downloader encounters an error while downloading.
        /// </summary>
        event EventHandler<DownloadErrorArgs> DownloadError;
        
        /// <summary>
        /// Starts an asynchronous operation to download the new version of the product.
        /// Attention: The caller must wait for the task to complete to be certain that the
        /// returned value has been computed.
        /// The call flow is StartDownloadAsync -> DownloadCompleted -> InstallUpdate.
        /// Attention: This method will not ask the user whether they still want to continue with the install/update.
        /// </summary>
        /// <param name="downloadOptions"></param>
        /// <param name="updateResponse"></param>
		/// <param name="downloadProgress"></param>
        /// <returns></returns>
        Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse, IProgress<int> downloadProgress);

        /// <summary>
        /// Starts an asynchronous operation to download the new version of the product.
        /// Does not monitor progress.
        /// Attention: The caller must wait for the task to complete to be certain that the
        /// returned value has been computed.
        /// The call flow is StartDownloadAsync -> DownloadCompleted -> InstallUpdate.
        /// Attention: This method will not ask the user whether they still want to continue with the install/update.
        /// </summary>
        /// <param name="downloadOptions"></param>
        /// <param name="updateResponse"></param>
        /// <returns></returns>
        Task<bool> StartDownloadAsync(DownloadOptions downloadOptions, UpdateResponse updateResponse);

		/// <summary>
		/// Cancels a strated download.
		/// </summary>
		void CancelDownloadingUpdate();

		/// <summary>
		/// Pauses an asynchronous download, preserving current download progress.
		/// </summary>
		void PauseDownloadingUpdate();

		/// <summary>
		/// Resumes a paused asynchronous download.
		/// </summary>
		void ResumeDownloadingUpdate();
    }
}
