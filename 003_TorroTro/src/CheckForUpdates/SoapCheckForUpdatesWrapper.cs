/*
 * Checks a SOAP web service for product updates. SendCheckForUpdatesRequestAsync rejects file
 * URIs. GetHttpRequestUpdateResponseMessage then posts the XML envelope built by BuildSoapEnvelope
 * and returns the successful response, which a new SoapResponseParser turns into an
 * UpdateResponse. The envelope describes the client: product, three-part version, UI language, OS
 * version, the highest .NET version reported by the injected registry reader, and process bitness.
 * The injected HttpClient is reused across calls and never disposed here.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Services.Description;
using System.Xml.Linq;
using TorroTro.Utilities;

namespace TorroTro.CheckForUpdates
{
    internal class SoapCheckForUpdatesWrapper: ICheckForUpdatesWrapper
    {
        private readonly IDotNetRegistryReader _dotNetRegistryReader;
        private readonly HttpClient _httpClient;
        public SoapCheckForUpdatesWrapper(IDotNetRegistryReader dotNetRegistryReader, HttpClient httpClient)
        {
            _dotNetRegistryReader = dotNetRegistryReader ?? throw new ArgumentNullException(nameof(dotNetRegistryReader));
            _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        }

        public async Task<UpdateResponse> SendCheckForUpdatesRequestAsync(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
        {
            // Only file URIs are rejected; any other scheme goes on to the POST. A null serverUri
            // fails here with a NullReferenceException.
            if (serverUri.IsFile)
            {
                throw new CheckForUpdatesException("Expected web URI. Tried to use file URI: " + serverUri.AbsoluteUri);
            }

            var httpResponseMessage = await GetHttpRequestUpdateResponseMessage(productInfo, cancellationToken, serverUri);
            var soapResponseParser = new SoapResponseParser();
            return await soapResponseParser.ParseUpdateResponseMessageAsync(httpResponseMessage, productInfo?.Product, productInfo?.CurrentVersion);
        }
        internal XElement BuildSoapEnvelope(ProductInfo productInfo)
        {
            var currentCultureInfo = System.Globalization.CultureInfo.CurrentUICulture;
            
            XNamespace soapNameSpace = "http://schemas.xmlsoap.org/soap/envelope/";
            XNamespace torroTroNamespace = "http://localhost/TorroTro";
            
            return new XElement(soapNameSpace + "Envelope", new XAttribute(XNamespace.Xmlns + "xsi", "http://www.w3.org/2001/XMLSchema-instance"), new XAttribute(XNamespace.Xmlns + "xsd", "http://www.w3.org/2001/XMLSchema"), new XAttribute(XNamespace.Xmlns + "soap", "http://schemas.xmlsoap.org/soap/envelope/"), new XElement(soapNameSpace + "Body", new XElement(torroTroNamespace + "CheckForUpdates", new XElement(torroTroNamespace + "product", productInfo.Product),
                new XElement(torroTroNamespace + "currentVersion", $"{productInfo.CurrentVersion.Major}.{productInfo.CurrentVersion.Minor}.{productInfo.CurrentVersion.Build}"),
                new XElement(torroTroNamespace + "language", currentCultureInfo.ThreeLetterWindowsLanguageName),
                new XElement(torroTroNamespace + "keyType"), new XElement(torroTroNamespace + "key"),
                new XElement(torroTroNamespace + "os", Environment.OSVersion.Version),
                new XElement(torroTroNamespace + "dotNet", _dotNetRegistryReader.GetHighestDotNetVersion()), new XElement(torroTroNamespace + "processor"), new XElement(torroTroNamespace + "bitness", IntPtr.Size == 8 ? "64" : "32"),
                new XElement(torroTroNamespace + "KeyVersion", "0"))));
        }
        internal async Task<HttpResponseMessage> GetHttpRequestUpdateResponseMessage(ProductInfo productInfo, CancellationToken cancellationToken, Uri serverUri)
        {
            var content = new StringContent(BuildSoapEnvelope(productInfo).ToString(), System.Text.Encoding.UTF8, "text/xml");
            // SOAP 1.1 services dispatch on the SOAPAction header, which names the same
            // CheckForUpdates operation as the body element.
            content.Headers.Add("SOAPAction", "http://localhost/TorroTro/CheckForUpdates");
            
            var request = new HttpRequestMessage
            {
                Method = HttpMethod.Post,
                RequestUri = serverUri,
                Content = content
            };
           
            // The User-Agent uses the full CurrentVersion string, unlike the three-part version in
            // the envelope, and a fixed platform suffix.
            request.Headers.Add("User-Agent", $"{productInfo.Product}/{productInfo.CurrentVersion} (Windows NT 10.0; Win64; x64)");
            var httpResponseMessage = await _httpClient.SendAsync(request, cancellationToken);
            // On failure the response is disposed before throwing, so the caller never receives
            // it. On success ownership passes to the caller, which hands it to the parser.
            if (!httpResponseMessage.IsSuccessStatusCode)
            {
                httpResponseMessage.Dispose();
                throw new CheckForUpdatesException($"HTTP request failed with status code: {httpResponseMessage.StatusCode}");
            }
            
            return httpResponseMessage;
        }
    }
}
