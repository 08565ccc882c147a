/*
 * Creates a new BitsDownloadWrapper on each call; Updater calls it once per download start.
 */
using TorroTro.DownloadUpdates;

namespace TorroTro
{
    class DownloadWrapperFactory : IDownloadWrapperFactory
    {
        public IDownloadWrapper CreateDownloadWrapper()
        {
            return new BitsDownloadWrapper();
        }
    }
}
