/*
 * Turns an XML update response into an UpdateResponse. It takes the first NextVersion,
 * DownloadLink, InfoLink and FileHashCode elements found anywhere in the document under one fixed
 * namespace. The caller-supplied product name and current version are copied through.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Xml;
using System.Xml.Linq;
using System.Threading.Tasks;

namespace TorroTro.CheckForUpdates
{
	internal class SoapResponseParser
	{
		internal async Task<UpdateResponse> ParseUpdateResponseMessageAsync(HttpResponseMessage response, string productName, Version currentVersion)
		{
			try
			{
				var xmlString = await response.Content.ReadAsStringAsync();
				var updateResponse = XDocument.Parse(xmlString);
				XNamespace xmlns = "http://localhost/TorroTro";
				// Missing or unparsable values leave the field null instead of failing: a
				// NextVersion of "abc" gives a null version, and a relative link gives a null Uri.
				Version.TryParse(updateResponse.Descendants(xmlns + "NextVersion").FirstOrDefault()?.Value, out Version nextVersion);
				Uri.TryCreate(updateResponse.Descendants(xmlns + "DownloadLink").FirstOrDefault()?.Value, UriKind.Absolute, out Uri downloadLink);
				Uri.TryCreate(updateResponse.Descendants(xmlns + "InfoLink").FirstOrDefault()?.Value, UriKind.Absolute, out Uri releaseNotesUrl);

				return new UpdateResponse
				{
					DownloadLink = downloadLink,
					ReleaseNotesURL = releaseNotesUrl,
					FileHashCode = updateResponse.Descendants(xmlns + "FileHashCode").FirstOrDefault()?.Value,
					NextVersion = nextVersion,
					CurrentVersion = currentVersion,
					Product = productName
				};
			}
			catch (XmlException ex)
			{
				// Only malformed XML raises here; well-formed XML lacking every element still
				// returns a response with null fields.
				throw new CheckForUpdatesException("Error occurred while processing XML.", ex);
			}
		}
	}
}
