using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Linq;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
    /// <summary>
    /// A wrapper for logic to delegate CheckForUpdates call depending on ServerUri.
    /// </summary>
    internal class CheckForUpdatesWrapper : ICheckForUpdatesWrapper
    {
        /// <summary>
        /// These dependencies are settable so the registry, file system and HTTP layer can be
        /// replaced.
        /// </summary>
        internal IDotNetRegistryReader DotNetRegistryReader { get; set; } = new DotNetRegistryReader();

        internal IFile File { get; set; } = new File();

        internal HttpClient HttpClient { get; set; } = new HttpClient();

        /// <summary>
        /// Builds correct type of HTTP requset and parses the response.
        /// </summary>
        /// <param name="productInfo">Information about the product.</param>
        /// <param name="cancellationToken">CheckForUpdatesAsync cancellation token, if canceled operation can throw <see cref="OperationCanceledException"/>.</param>
        /// <param name="serverUri">ServerUri that was set in TorroTroConfigSection</param>
        /// <returns>Parsed version of UpdateResponse XML from <see cref="HttpResponseMessage"/>.</returns>
        public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, System.Threading.CancellationToken cancellationToken, System.Uri serverUri)
        {
            HttpResponseMessage response;
            // A file URI skips the network entirely, so productInfo and the cancellation token are
            // not used for the request in that case.
            if (serverUri.IsFile)
            {
                response = GetMockUpdateResponseMessage(serverUri);
            }
            else
            {
                response = await GetHttpRequestUpdateResponseMessage(productInfo, cancellationToken, serverUri);
            }

            // Product and CurrentVersion are read null-safely, but a null productInfo only gets
            // this far on the file path, because BuildSoapEnvelope dereferences it on the HTTP
            // path.
            return await ParseUpdateResponseMessage(response, productInfo?.Product, productInfo?.CurrentVersion);
        }

        /// <summary>
        /// If ServerUri was file then the file is read and the contents put in mock response message.
        /// </summary>
        /// <param name="serverUri">URI of a file containing mocked update response.</param>
        /// <returns>HTTP response message with file contents in its content.</returns>
        internal HttpResponseMessage GetMockUpdateResponseMessage(Uri serverUri)
        {
            try
            {
                // LocalPath turns the file URI into a file-system path. The whole file is treated
                // as the response body and parsed like a server reply.
                return new HttpResponseMessage { Content = new StringContent(File.ReadAllText(serverUri.LocalPath)) };
            }
            catch (Exception ex) when (ex is ArgumentException || ex is System.IO.FileNotFoundException || ex is System.IO.IOException || ex is UnauthorizedAccessException)
            {
                throw new CheckForUpdatesException("Unable to read from given ServerUri.", ex);
            }
        }

        /// <summary>
        /// Turns productInfo into SOAP envelope.
        /// </summary>
        /// <param name="productInfo">Information about product.</param>
        /// <returns>Built SOAP envelope.</returns>
        internal XElement BuildSoapEnvelope(ProductInfo productInfo)
        {
            // The UI culture, not the formatting culture, decides the language sent, for example
            // "ENU" for en-US.
            CultureInfo cultureInfo = CultureInfo.CurrentUICulture;
            XNamespace soapEnvelopeNamespace = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace torroTroNamespace = "http://localhost/TorroTro";

            return new XElement(
                soapEnvelopeNamespace + "Envelope",
                new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"),
                new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"),
                new XAttribute(XNamespace.Xmlns + "soap", "http://schemas.xmlsoap.org/soap/envelope/"),
                new XElement(
                    soapEnvelopeNamespace + "Body",
                    new XElement(
                        torroTroNamespace + "CheckForUpdates",
                        new XElement(torroTroNamespace + "product", productInfo.Product),
                        new XElement(torroTroNamespace + "currentVersion", $"{productInfo.CurrentVersion.Major}.{productInfo.CurrentVersion.Minor}.{productInfo.CurrentVersion.Build}"),
                        new XElement(torroTroNamespace + "language", cultureInfo.ThreeLetterWindowsLanguageName),
                        new XElement(torroTroNamespace + "keyType"),
                        new XElement(torroTroNamespace + "key"),
                        new XElement(torroTroNamespace + "os", Environment.OSVersion.Version),
                        new XElement(torroTroNamespace + "dotNet", GetHighestDotNetVersion()),
                        new XElement(torroTroNamespace + "processor"),
                        new XElement(torroTroNamespace + "bitness", IntPtr.Size == 8 ? "64" : "32"),
                        new XElement(torroTroNamespace + "KeyVersion", "0"))));
        }

        /// <summary>
        /// Find highest version of .NET Framework that is installed on this computer.
        /// </summary>
        /// <returns>Highest version of .NET Framework that is installed on this computer.</returns>
        internal Version GetHighestDotNetVersion()
        {
            var versions = DotNetRegistryReader.GetInstalledDotNetVersions();
            // Max on an empty sequence would throw InvalidOperationException, so this check
            // reports the missing installation as a CheckForUpdatesException instead. It runs
            // while the envelope is built, so no request is sent.
            if (versions.Count() == 0)
            {
                throw new CheckForUpdatesException("Could not find any dotnet installation.");
            }

            return versions.Max();
        }

        /// <summary>
        /// Create request with SOAP envelope content and send it.
        /// </summary>
        /// <param name="productInfo">Information about product to be put into SOAP envelope.</param>
        /// <param name="cancellationToken">Token for cancelling the operation.</param>
        /// <param name="serverUri">Uri of the server that should receive the HTTP request.</param>
        /// <returns>HTTP response containing a SOAP envelope.</returns>
        internal async Task<HttpResponseMessage> GetHttpRequestUpdateResponseMessage(ProductInfo productInfo, System.Threading.CancellationToken cancellationToken, System.Uri serverUri)
        {
            HttpContent httpContent = new StringContent(BuildSoapEnvelope(productInfo).ToString(), System.Text.Encoding.UTF8, "text/xml");
            // The SOAPAction header is added to the content headers so that it travels with this
            // POST only, not with every request from the shared HttpClient.
            httpContent.Headers.Add("SOAPAction", "http://localhost/TorroTro/CheckForUpdates");

            HttpResponseMessage response = await HttpClient.PostAsync(serverUri, httpContent, cancellationToken);
            // A failed status is reported by its code and the body is never parsed, so a SOAP
            // fault returned with an error status is not read.
            if (!response.IsSuccessStatusCode)
            {
                throw new CheckForUpdatesException($"HTTP request failed with status code: {response.StatusCode}");
            }

            return response;
        }

        /// <summary>
        /// Parse HTTP response whose content is expected to be a SOAP envelope.
        /// </summary>
        /// <param name="response">Response message to be parsed.</param>
        /// <returns>Parsed version of <see cref="HttpResponseMessage"/>.</returns>
        internal async Task<UpdateResponse> ParseUpdateResponseMessage(HttpResponseMessage response, string productName, Version currentVersion)
        {
            try
            {
                XDocument doc = XDocument.Parse(await response.Content.ReadAsStringAsync());
                XNamespace torroTroNamespace = "http://localhost/TorroTro";

                // A missing element gives null and an unparsable value fails TryParse; either way
                // nextVersion stays null rather than throwing, so callers must handle a null
                // NextVersion. The links below behave the same way, and only absolute URIs are
                // kept.
                Version.TryParse(doc.Descendants(torroTroNamespace + "NextVersion").FirstOrDefault()?.Value, out var nextVersion);
                Uri.TryCreate(doc.Descendants(torroTroNamespace + "DownloadLink").FirstOrDefault()?.Value, UriKind.Absolute, out var downloadLink);
                Uri.TryCreate(doc.Descendants(torroTroNamespace + "InfoLink").FirstOrDefault()?.Value, UriKind.Absolute, out var infoLink);

                return new UpdateResponse
                {
                    DownloadLink = downloadLink,
                    ReleaseNotesURL = infoLink,
                    FileHashCode = doc.Descendants(torroTroNamespace + "FileHashCode").FirstOrDefault()?.Value,
                    NextVersion = nextVersion,
                    CurrentVersion = currentVersion,
                    Product = productName
                };
            }
            catch(XmlException ex)
            {
                throw new CheckForUpdatesException("Error occurred while processing XML.", ex);
            }
        }
    }
}
