/*
 * Downloads the outputs update manifest as text and output packages as temporary files over HTTP,
 * creating and disposing an HttpClient on each call. The manifest address comes from the redirect
 * service, which is resolved from the dependency container the first time it is needed.
 */
using System.Net.Http;
using System.Threading.Tasks;
using SnagitCommonDotNet.Redirect;
using static ObsaDex.DependencyInjection.Dependency;
using System;
using System.IO;

namespace SnagitCommonDotNet.Outputs.Utilities
{
    internal class OutputDownloader : IOutputDownloader
    {
        private readonly Lazy<IRedirect> _lazyRedirect;

        public OutputDownloader()
        {
            _lazyRedirect = new Lazy<IRedirect>(() => DependencyContainer.Resolve<IRedirect>());
        }

        public async Task<string> DownloadOutputManifestXmlAsync()
        {
            var url = _lazyRedirect.Value.ResolveRedirectToUrl(Redirects.OutputUpdateManifest);
            using (var httpClient = new HttpClient())
            {
                try
                {
                    return await httpClient.GetStringAsync(url);
                }
                catch (HttpRequestException)
                {
                    // don't give up if we failed, moving on
                }
                // An HTTP failure gives an empty string, which OutputManifestParser rejects as
                // malformed XML.
                return string.Empty;
            }
        }

        public async Task<string> DownloadOutputPackageAsync(string url)
        {
            try
            {
                using (var httpClient = new HttpClient())
                {
                    var httpResponseBytes = await httpClient.GetByteArrayAsync(url);
                    // The bytes go to a new temp file that is then renamed with the .tscplugin
                    // extension. The caller owns the returned file and must delete it.
                    var file = Path.GetTempFileName();
                    File.WriteAllBytes(file, httpResponseBytes);
                    var newFile = Path.ChangeExtension(file, ".tscplugin");
                    File.Move(file, newFile);
                    return newFile;
                }
            }
            catch (HttpRequestException)
            {
                // don't give up yet, moving on
            }
            return string.Empty;
        }
    }
}
