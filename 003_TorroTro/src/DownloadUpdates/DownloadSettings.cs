/*
 * Holds validated inputs for one download: the caller's options, the server's update response, and
 * two names that Updater fills in later. The constructor rejects any response that
 * IsResponseDownloadable refuses. DownloadName lets the BITS wrapper find an earlier job for the
 * same product, and DownloadFileName is the target path.
 */
using System;
using TorroTro.Utilities;

namespace TorroTro.DownloadUpdates
{
    internal sealed class DownloadSettings
    {
        internal IFile _fileHelper;

        public DownloadOptions Options { get; set; }

        public UpdateResponse Response { get; set; }

        /// <summary>
        /// Name of this download.  Used for identifying an existing download
        /// when a download is restarted.
        /// </summary>
        public string DownloadName { get; set; }

        /// <summary>
        /// Name of the local file where the download will be downloaded to.
        /// </summary>
        public string DownloadFileName { get; set; }
        public DownloadSettings(DownloadOptions options, UpdateResponse response)
        {
            // The file helper must exist before validation, because IsResponseDownloadable uses it
            // to check file-scheme links.
            _fileHelper = new File();
            if (!IsResponseDownloadable(response))
            {
                throw new ArgumentException("Missing or invalid fields.", nameof(response));
            }

            Options = options;
            Response = response;
        }

        /// <summary>
        /// Returns false on the first failed rule. The response must be non-null, have a non-blank
        /// hash and product, a download link, and a NextVersion other than null or 0.0.
        /// </summary>
        public bool IsResponseDownloadable(UpdateResponse response)
        {
            if (response == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(response.FileHashCode))
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(response.Product))
            {
                return false;
            }
            if (response.DownloadLink == null)
            {
                return false;
            }
            // new Version() is 0.0, so a response whose next version is 0.0 counts as not
            // downloadable.
            if (response.NextVersion == null || response.NextVersion == new Version())
            {
                return false;
            }
            if (response.DownloadLink.Scheme != System.Uri.UriSchemeHttps && response.DownloadLink.Scheme != System.Uri.UriSchemeFile)
            {
                return false;
            }
            if (response.DownloadLink.Scheme == System.Uri.UriSchemeFile && !_fileHelper.Exists(response.DownloadLink.LocalPath))
            {
                return false;
            }
            return true;
        }
    }

}
