/*
 * Answers an update check from a file on disk instead of a server. The file's text is wrapped in
 * an HTTP response message and handed to the same XML parser, so a local answer yields the same
 * UpdateResponse shape as a parsed server reply.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
	/// <summary>
	/// Implementation of the ICheckForUpdatesWrapper for local file server calls.
	/// </summary>
	internal class LocalCheckForUpdatesWrapper : ICheckForUpdatesWrapper
	{
		/// <summary>
		/// Replaceable file reader; swapping it changes where the response text comes from without
		/// touching the parsing path.
		/// </summary>
		internal IFile File { get; set; } = new Utilities.File();

		public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
		{
			if (!serverUri.IsFile)
			{
				throw new CheckForUpdatesException("Expected file URI. Tried to use web URI: " + serverUri.AbsoluteUri);
			}
			var parser = new SoapResponseParser();
			var responseMessage = GetLocalUpdateResponseMessage(serverUri);
			// A null productInfo is tolerated here: product and current version then come back
			// null in the response.
			return await parser.ParseUpdateResponseMessageAsync(responseMessage, productInfo?.Product, productInfo?.CurrentVersion);
		}

		internal HttpResponseMessage GetLocalUpdateResponseMessage(Uri serverUri)
		{
			try
			{
				// Read failures of the four listed kinds become CheckForUpdatesException; any
				// other exception passes through unchanged.
				return new HttpResponseMessage { Content = new StringContent(File.ReadAllText(serverUri.LocalPath)) };
			}
			catch (Exception ex) when (ex is ArgumentException || ex is System.IO.FileNotFoundException || ex is System.IO.IOException || ex is UnauthorizedAccessException)
			{
				throw new CheckForUpdatesException("Unable to read from given ServerUri.", ex);
			}
		}
	}
}
