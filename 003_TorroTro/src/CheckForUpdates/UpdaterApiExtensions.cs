/*
 * Maps the REST client's string-typed update response onto the library's UpdateResponse. It parses
 * the version and links and takes product identity from the caller's ProductInfo.
 */
using System;
using ObsaDex.Api.UpdaterApi;

namespace TorroTro.CheckForUpdates
{
	internal static class UpdaterApiExtensions
	{
        internal static UpdateResponse ConvertToTorroTroUpdateResponse(this ObsaDex.Api.UpdaterApi.UpdateResponse updateResponse, ProductInfo productInfo)
        {   
            // Failed parses are not errors: "2.1.0" becomes Version 2.1.0, while an empty or
            // malformed string leaves null; links must be absolute URIs.
            Version.TryParse(updateResponse.NextVersion, out Version nextVersion);
            Uri.TryCreate(updateResponse.DownloadLink, UriKind.Absolute, out Uri downloadLink);
            Uri.TryCreate(updateResponse.InfoLink, UriKind.Absolute, out Uri releaseNotesUrl);

            return new UpdateResponse
            {
                NextVersion = nextVersion,
                DownloadLink = downloadLink,
                ReleaseNotesURL = releaseNotesUrl,
                FileHashCode = updateResponse.FileHashCode,
                CurrentVersion = productInfo.CurrentVersion,
                Product = productInfo.Product
            };
        }
	}
}
