/*
 * Contract for one way of asking a server whether a newer product version exists.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace TorroTro.CheckForUpdates
{
	internal interface ICheckForUpdatesWrapper
	{
		Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri);
    }
}
