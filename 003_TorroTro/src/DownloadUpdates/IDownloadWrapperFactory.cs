/*
 * Supplies new IDownloadWrapper instances for starting, pausing and cancelling downloads.
 */
namespace TorroTro.DownloadUpdates
{
	internal interface IDownloadWrapperFactory
	{
		IDownloadWrapper CreateDownloadWrapper();
    }
}
