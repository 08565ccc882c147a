/*
 * Performs an update check through the updater REST client. It gathers the product name and
 * version, the highest installed .NET version from the registry, and the OS, language and bitness
 * from the runtime context into one request. It then awaits the reply and converts it into the
 * library's own UpdateResponse. Client-specific failures are rethrown as CheckForUpdatesException.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using ObsaDex.Api.UpdaterApi;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
	/// <summary>
	/// Implementation of the ICheckForUpdatesWrapper for sending REST calls.
	/// </summary>
	internal class RestCheckForUpdatesWrapper : ICheckForUpdatesWrapper
	{
		private readonly IDotNetRegistryReader _dotNetRegistryReader;
        private readonly IProductRuntimeContext _productRuntimeContext;
        private readonly IUpdaterApiClient _updaterApiClient;

		public RestCheckForUpdatesWrapper(IDotNetRegistryReader dotNetRegistryReader, IProductRuntimeContext productRuntimeContext, IUpdaterApiClient updaterApiClient)
        {
	        // All three collaborators are required; a null one fails at construction rather than
	        // at the first check.
	        _dotNetRegistryReader = dotNetRegistryReader ?? throw new ArgumentNullException(nameof(dotNetRegistryReader));
            _productRuntimeContext = productRuntimeContext ?? throw new ArgumentNullException(nameof(productRuntimeContext));
            _updaterApiClient = updaterApiClient ?? throw new ArgumentNullException(nameof(updaterApiClient));
        }

        public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
        {
            try
            {
                // productInfo and its CurrentVersion must be non-null. The registry lookup runs
                // before sending and throws CheckForUpdatesException when no .NET install is
                // found. That exception propagates as is, since only UpdaterApiClientException is
                // caught below.
                var updateResponse = await _updaterApiClient.CheckForUpdatesAsync(
                    new CheckForUpdatesRequest
                    {
                        ProductName = productInfo.Product,
                        ProductVersion = productInfo.CurrentVersion.ToString(),
                        DotNetVersion = _dotNetRegistryReader.GetHighestDotNetVersion(),
                        OSVersion = _productRuntimeContext.GetOSVersion(),
                        ProductLanguage = _productRuntimeContext.GetProductLanguage(),
                        ProductBitness = _productRuntimeContext.GetProcessBitness()
                    }, cancellationToken);

                // The converted response carries the caller's product and current version, not
                // values echoed back by the server.
                return updateResponse.ConvertToTorroTroUpdateResponse(productInfo);
            }
            catch (UpdaterApiClientException updaterApiClientException)
            {
                // Exceptions of any other type pass through unwrapped.
                throw new CheckForUpdatesException("Check for Updates failed. See inner exception for more details.", updaterApiClientException);
            }
        }

    }
}
