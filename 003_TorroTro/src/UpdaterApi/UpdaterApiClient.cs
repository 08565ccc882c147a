using System;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ObsaDex.Api.Common;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace ObsaDex.Api.UpdaterApi
{
    public class UpdaterApiConfiguration : ApiConfiguration
    {
        public UpdaterApiConfiguration(IOauth2AccessTokenProvider accessTokenProvider)
            : base(accessTokenProvider)
        {
        }
    }

    public class CheckForUpdatesRequest
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string DotNetVersion { get; set; }
        public string OSVersion { get; set; }
        public string ProductLanguage { get; set; }
        public string ProductBitness { get; set; }
    }

    public class UpdateResponse
    {
        public string NextVersion { get; set; }
        public string DownloadLink { get; set; }
        public string InfoLink { get; set; }
        public string FileHashCode { get; set; }
    }

    /// <summary>
    /// The service answered with an error status or with a body that is not an update response.
    /// </summary>
    public class UpdaterApiClientException : Exception
    {
        public UpdaterApiClientException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }

    public interface IUpdaterApiClient
    {
        Task<UpdateResponse> CheckForUpdatesAsync(CheckForUpdatesRequest request, CancellationToken cancellationToken);
    }

    /// <summary>
    /// Client of the update service: POST {BaseUrl}api/checkforupdates with the request as JSON,
    /// answered with an UpdateResponse as JSON.
    /// </summary>
    public class UpdaterApiClient : IUpdaterApiClient
    {
        private readonly UpdaterApiConfiguration _configuration;
        private readonly HttpClient _httpClient;

        public UpdaterApiClient(UpdaterApiConfiguration configuration, HttpClient httpClient)
        {
            _configuration = configuration;
            _httpClient = httpClient;
        }

        public string BaseUrl { get; set; }

        public async Task<UpdateResponse> CheckForUpdatesAsync(CheckForUpdatesRequest request, CancellationToken cancellationToken)
        {
            var content = new StringContent(JsonConvert.SerializeObject(request), Encoding.UTF8, "application/json");
            using (var response = await _httpClient.PostAsync(BaseUrl.TrimEnd('/') + "/api/checkforupdates", content, cancellationToken))
            {
                var body = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    throw new UpdaterApiClientException($"The update service answered {(int)response.StatusCode}: {body}");
                }
                try
                {
                    return JsonConvert.DeserializeObject<UpdateResponse>(body) ?? throw new UpdaterApiClientException("The update service sent no answer.");
                }
                catch (JsonException e)
                {
                    throw new UpdaterApiClientException("The update service sent an answer that could not be read.", e);
                }
            }
        }
    }
}
