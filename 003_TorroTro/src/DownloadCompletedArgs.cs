/*
 * Event data carrying the DownloadResult that Updater sends with DownloadCompleted.
 */
using System;

namespace TorroTro
{
    public sealed class DownloadCompletedArgs : EventArgs
    {
        public DownloadResult Result { get; set; }
    }
}
