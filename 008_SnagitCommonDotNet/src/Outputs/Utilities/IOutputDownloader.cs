/*
 * Internal contract for downloading the output manifest XML and an output package from a URL, each
 * returning a string asynchronously.
 */
using System.Threading.Tasks;
using SnagitCommonDotNet.FileUtilities;
using SnagitCommonDotNet.Localization;
using SnagitCommonDotNet.Outputs.Installer;


namespace SnagitCommonDotNet.Outputs.Utilities
{
    interface IOutputDownloader
    {
        Task<string> DownloadOutputManifestXmlAsync();

        Task<string> DownloadOutputPackageAsync(string url);
    }
}
