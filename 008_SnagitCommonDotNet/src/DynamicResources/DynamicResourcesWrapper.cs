/*
 * Wraps localized resource lookup and download. The resolver is built once from the repository and
 * the app UI culture read at construction, lookups pass straight through to it, and downloads run
 * in the background through the downloader.
 */
using System.Threading.Tasks;
using DynamicResources;
using SnagitCommonDotNet.Localization;

namespace SnagitCommonDotNet.DynamicResources
{
    public interface IDynamicResourcesWrapper
    {
        void DownloadResources();
        string GetResource(string resourceId, string defaultValue);
    }

    public class DynamicResourcesWrapper : IDynamicResourcesWrapper
    {
        private readonly IResourceDownloader _resourceDownloader;
        private readonly IDynamicResourceResolver _resourceResolver;

        public DynamicResourcesWrapper(ICultureRetriever cultureRetriever, IResourceRepository resourceRepository, IResourceDownloader resourceDownloader)
        {
            _resourceDownloader = resourceDownloader;
            // The culture is read only here, so later culture changes do not reach this resolver.
            _resourceResolver = new DynamicResourceResolver(resourceRepository, cultureRetriever.GetCurrentAppUICulture());
        }

        public string GetResource(string resourceId, string defaultValue)
        {
            return _resourceResolver.GetResource(resourceId, defaultValue);
        }

        public void DownloadResources()
        {
            // Returns at once; the download runs on a thread-pool task that is discarded, so
            // callers get no task to await.
            _ = Task.Run(() =>
            {
                _resourceDownloader.DownloadResources();
            });
        }
    }
}
