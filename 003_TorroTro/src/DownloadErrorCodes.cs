namespace TorroTro
{
    /// <summary>
    /// Error codes reported when a download fails.
    /// </summary>
    public enum DownloadErrorCodes
    {
        NoError = 0,
        UnknownError = 1,
        DownloadApiError = 2,
        DownloadServerConnectionError = 3,
        DownloadLocalFileError = 4,
        DownloadRemoteFileError = 5,
        /// <summary>
        /// No code shown here reports this value; BitsManager never produces it.
        /// </summary>
        InvalidHashcodeError = 6,
        MeteredConnectionError = 7
    }
}
