/*
 * States reported to DownloadStateChanged listeners as a BITS job progresses.
 */
namespace TorroTro.DownloadUpdates.BITS
{
	internal enum DownloadState
	{
		IDLE = 0,
		CANCELED,
		ERROR,
		DOWNLOADING,
		PAUSED,
		COMPLETE
	}
}
