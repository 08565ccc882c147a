using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    /// <summary>
    /// Location, priority and the metered-connection choice are fixed at construction; retry
    /// behaviour and the proxy list can still be changed afterwards.
    /// </summary>
    public sealed class DownloadOptions
    {
        public string DownloadLocation { get; }

        public bool HighPriority { get; }

        public bool AllowDownloadingOverMeteredConnection { get; }

        public bool DisableAutomaticRetry { get; set; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            var toString = "Download Options:\n" +
                $"  Download Location: {DownloadLocation}\n" +
                $"  High Priority: {HighPriority}\n" +
                $"  Allow Download Over Metered Connection: {AllowDownloadingOverMeteredConnection}\n" +
                $"  Disable Automatic Retry: {DisableAutomaticRetry}\n" +
                $"  Proxy List: {ProxyList}\n";

            return toString;
        }

        //property for the list of proxy servers;
        //default is empty
        public string ProxyList { get; set; } = string.Empty;

        /// <summary>
        /// Specifies options used to download the installer. Defaults for the options:
        /// High priority is false.
        /// Allow downloading over metered connection is false.
        /// </summary>
        /// <param name="downloadFolder">
        /// Folder location where the installer should be downloaded. Must not be null.
        /// </param>
        public DownloadOptions(string downloadFolder)
        {
            // Empty or whitespace-only folders are rejected as well as null, because the download
            // path is built by combining this folder with the file name.
            if (string.IsNullOrWhiteSpace(downloadFolder))
            {
                throw new System.ArgumentException(nameof(downloadFolder));
            }

            DownloadLocation = downloadFolder;
        }

        /// <summary>
        /// Validation runs in the single-argument constructor first, so an invalid folder throws
        /// before either flag is set.
        /// </summary>
        public DownloadOptions(string downloadFolder, bool highPriority, bool allowDownloadingOverMeteredConnection) : this(downloadFolder)
        {
            HighPriority = highPriority;
            AllowDownloadingOverMeteredConnection = allowDownloadingOverMeteredConnection;
        }
    }
}
