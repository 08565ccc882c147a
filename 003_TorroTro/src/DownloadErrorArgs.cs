/*
 * Event data wrapping one DownloadError, raised by both the download wrapper and Updater when a
 * download fails.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public sealed class DownloadErrorArgs : System.EventArgs
    {
        public DownloadError Result { get; }

        public DownloadErrorArgs(DownloadError result)
        {
            Result = result;
        }
    }
}
