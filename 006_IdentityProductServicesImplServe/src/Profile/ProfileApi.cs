/*
 * Talks to the profile service over HTTP. Each public ProfileApi method builds a route, and
 * SendAsync joins it to BaseUrl, serializes any body as JSON, and adds a bearer header from
 * ProfileApiConfiguration's token provider. It then returns the response text, or throws
 * ProfileApiException on a non-success status. GetProfileAsync parses that text into a JToken,
 * GetSurveyAsync deserializes it into SurveyControllerResponseModel, and the two Store calls drop
 * it. BaseUrl must be set before any call.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace Identity.Product.Services.Impl.ServerAccess.Profile
{
    public class ProfileApiConfiguration
    {
        /// <summary>
        /// The provider is asked for headers on every request, so a renewed token is used without
        /// rebuilding this configuration.
        /// </summary>
        private readonly IOauth2AccessTokenProvider _accessTokenProvider;

        public ProfileApiConfiguration(IOauth2AccessTokenProvider accessTokenProvider)
        {
            _accessTokenProvider = accessTokenProvider;
        }

        /// <summary>Adds the bearer authorization to a request.</summary>
        internal async Task AuthorizeAsync(HttpRequestMessage request)
        {
            var headers = await _accessTokenProvider.GetAuthorizationHeadersAsync().ConfigureAwait(false);
            // Only the access token string is taken from the provider's result, with the scheme
            // name from OAuthConstants.
            request.Headers.Authorization = new AuthenticationHeaderValue(OAuthConstants.HeaderNames.Bearer, headers.AccessToken.AccessToken);
        }
    }

    public class SurveyResponseModel
    {
        public string QuestionText { get; set; }
        public string AnswerText { get; set; }
    }

    public class SurveyControllerResponseModel
    {
        public string SurveyId { get; set; }
        /// <summary>
        /// Starts as an empty array, so a response that omits the field leaves an empty array
        /// rather than null.
        /// </summary>
        public SurveyResponseModel[] SurveyResponses { get; set; } = new SurveyResponseModel[0];
    }

    public class TrialSurveyRequestModel
    {
        public string QuestionText { get; set; }
        public string AnswerText { get; set; }
        public string ClientId { get; set; }
        public string Language { get; set; }
        public string Product { get; set; }
        public string Platform { get; set; }
    }

    public class TrialEmailRequestModel
    {
        public string ClientId { get; set; }
        public string Language { get; set; }
        public string Platform { get; set; }
        public string Product { get; set; }
    }

    /// <summary>
    /// Thrown when the profile service answers with an error.
    /// </summary>
    public class ProfileApiException : Exception
    {
        public ProfileApiException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Client of the profile service (JSON over HTTP, bearer authorization):
    /// GET api/profiles/{id}/{name}, GET api/surveys/{survey}?obsaDexId=&amp;product=,
    /// POST api/surveys/trial, POST api/emails/trial.
    /// </summary>
    public class ProfileApi
    {
        private readonly ProfileApiConfiguration _configuration;
        /// <summary>
        /// Not disposed here: the caller owns this client and may share it.
        /// </summary>
        private readonly HttpClient _httpClient;

        public ProfileApi(ProfileApiConfiguration configuration, HttpClient httpClient)
        {
            _configuration = configuration;
            _httpClient = httpClient;
        }

        public string BaseUrl { get; set; }

        /// <summary>
        /// A null id or name becomes an empty path segment, and both values are escaped. For
        /// example, the name "a b" is sent as "a%20b".
        /// </summary>
        public async Task<object> GetProfileAsync(string obsaDexId, string profileName) =>
            JToken.Parse(await SendAsync(HttpMethod.Get, $"api/profiles/{Uri.EscapeDataString(obsaDexId ?? "")}/{Uri.EscapeDataString(profileName ?? "")}", null));

        /// <summary>
        /// surveyId must not be null, because Uri.EscapeDataString throws on null. obsaDexId and
        /// product fall back to empty strings.
        /// </summary>
        public async Task<SurveyControllerResponseModel> GetSurveyAsync(string surveyId, string obsaDexId, string product) =>
            JsonConvert.DeserializeObject<SurveyControllerResponseModel>(await SendAsync(HttpMethod.Get,
                $"api/surveys/{Uri.EscapeDataString(surveyId)}?obsaDexId={Uri.EscapeDataString(obsaDexId ?? "")}&product={Uri.EscapeDataString(product ?? "")}", null));

        /// <summary>
        /// The response is read and its status checked, but its text is not returned.
        /// </summary>
        public Task StoreSurveyAsync(TrialSurveyRequestModel body) => SendAsync(HttpMethod.Post, "api/surveys/trial", body);

        public Task StoreEmailAsync(TrialEmailRequestModel body) => SendAsync(HttpMethod.Post, "api/emails/trial", body);

        private async Task<string> SendAsync(HttpMethod method, string route, object body)
        {
            using (var request = new HttpRequestMessage(method, BaseUrl.TrimEnd('/') + "/" + route))
            {
                if (body != null)
                {
                    request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
                }
                // Authorization is added after the content and before sending. Fetching the
                // headers may itself renew the token over the network.
                await _configuration.AuthorizeAsync(request).ConfigureAwait(false);
                using (var response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    // The body is read before the status check so the error can quote the
                    // service's text, e.g. "GET api/profiles/x/y answered 404: ...".
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new ProfileApiException($"{method} {route} answered {(int)response.StatusCode}: {text}");
                    }
                    return text;
                }
            }
        }
    }
}
