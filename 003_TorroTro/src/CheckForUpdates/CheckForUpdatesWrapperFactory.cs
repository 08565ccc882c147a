using System;
using System.Net.Http;
using System.Net.Http.Headers;
using ObsaDex.Api.Common;
using TorroTro.Utilities;
using ObsaDex.Api.UpdaterApi;

namespace TorroTro.CheckForUpdates
{
	/// <summary>
	/// Creates ICheckForUpdatesWrapper instances based on the server URI. Creates
	/// LocalCheckForUpdatesWrapper for file URI servers, or RestCheckForUpdatesWrapper for web URIs.
	/// </summary>
	internal class CheckForUpdatesWrapperFactory : ICheckForUpdatesWrapperFactory
	{
        /// <summary>
        /// A file URI selects the local file reader; any other URI selects the REST client with
        /// that URI as base URL.
        /// </summary>
        public ICheckForUpdatesWrapper Create(Uri serverUri)
        {
            if (serverUri.IsFile)
            {
                return new LocalCheckForUpdatesWrapper();
            }

            // The API client gets no OAuth token provider, and a new HttpClient is created on
            // every call.
            return new RestCheckForUpdatesWrapper(new DotNetRegistryReader(), new ProductRuntimeContext(), new UpdaterApiClient(new UpdaterApiConfiguration(null), new HttpClient()) { BaseUrl = serverUri.ToString() });
        }
	}
}
