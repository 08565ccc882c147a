using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.OAuthAccessTokenProvider
{
    /// <summary>
    /// A client registered with the token issuer (STS).
    /// </summary>
    public class OAuth2Credentials
    {
        public string ClientId { get; set; }

        /// <summary>The token issuer's base URL, e.g. https://sts.vendor.example.</summary>
        public Uri Authority { get; set; }

        public IList<string> Scopes { get; set; } = new List<string>();
    }

    /// <summary>
    /// Where and as whom a token provider asks for tokens.
    /// </summary>
    public class OAuthClientConfig
    {
        public OAuthClientConfig(OAuth2Credentials credentials)
        {
            ClientId = credentials.ClientId;
            Scope = string.Join(OAuthConstants.ScopesDelimiters.Space, credentials.Scopes);
            TokenEndpoint = new Uri(credentials.Authority, OAuthConstants.OAuthVersionPath + "token");
            AuthorizeEndpoint = new Uri(credentials.Authority, OAuthConstants.OAuthVersionPath + "authorize");
        }

        public string ClientId { get; }
        public string Scope { get; }
        public Uri TokenEndpoint { get; }
        public Uri AuthorizeEndpoint { get; }
    }

    /// <summary>
    /// An access token as the product keeps it; the id and activation come from its claims.
    /// </summary>
    public class ObsaDexAccessToken
    {
        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public DateTime CreationTime { get; set; }
        public int ExpiresIn { get; set; }
        public string Scope { get; set; }
        public string TokenType { get; set; }
        public string ObsadexId { get; set; }
        public string IsActivated { get; set; }

        public bool IsExpired() => DateTime.UtcNow >= CreationTime.ToUniversalTime().AddSeconds(ExpiresIn);
    }

    /// <summary>
    /// The token issuer's answer (RFC 6749 section 5.1).
    /// </summary>
    public class TokenResponse
    {
        [JsonPropertyName("access_token")]
        public string AccessToken { get; set; }

        [JsonPropertyName("refresh_token")]
        public string RefreshToken { get; set; }

        [JsonPropertyName("expires_in")]
        public int ExpiresIn { get; set; }

        [JsonPropertyName("token_type")]
        public string TokenType { get; set; }

        [JsonPropertyName("scope")]
        public string Scope { get; set; }
    }

    /// <summary>
    /// Thrown when the token issuer refuses a grant.
    /// </summary>
    public class OAuthTokenException : Exception
    {
        public OAuthTokenException(string message)
            : base(message)
        {
        }
    }

    public static class ObsaDexAccessTokenHelper
    {
        public const string ObsaDexIdClaim = "obsadex_id";
        public const string ActivatedClaim = "activated";

        /// <summary>
        /// The product's token from the issuer's answer, created now, with the id and activation
        /// read from the access token's claims.
        /// </summary>
        public static ObsaDexAccessToken ConvertFromStsTokenResponseBody(TokenResponse response)
        {
            var claims = ReadClaims(response.AccessToken);
            return new ObsaDexAccessToken
            {
                AccessToken = response.AccessToken,
                RefreshToken = response.RefreshToken,
                CreationTime = DateTime.UtcNow,
                ExpiresIn = response.ExpiresIn,
                Scope = response.Scope,
                TokenType = response.TokenType,
                ObsadexId = claims.TryGetValue(ObsaDexIdClaim, out var id) ? id.ToString() : null,
                IsActivated = claims.TryGetValue(ActivatedClaim, out var activated) ? activated.ToString() : null,
            };
        }

        /// <summary>The claims of a JWT (its payload, base64url-encoded JSON).</summary>
        private static Dictionary<string, JsonElement> ReadClaims(string jwt)
        {
            var parts = jwt?.Split('.');
            if (parts == null || parts.Length < 2)
            {
                return new Dictionary<string, JsonElement>();
            }
            var payload = parts[1].Replace('-', '+').Replace('_', '/');
            payload = payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=');
            return JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(Encoding.UTF8.GetString(Convert.FromBase64String(payload)));
        }

        /// <summary>Posts a grant to the token endpoint and reads the answer.</summary>
        internal static async Task<ObsaDexAccessToken> RequestTokenAsync(HttpClient http, OAuthClientConfig config, IDictionary<string, string> grant)
        {
            grant["client_id"] = config.ClientId;
            using (var response = await http.PostAsync(config.TokenEndpoint, new FormUrlEncodedContent(grant)).ConfigureAwait(false))
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                {
                    throw new OAuthTokenException($"The token issuer refused the {grant["grant_type"]} grant ({(int)response.StatusCode}): {body}");
                }
                return ConvertFromStsTokenResponseBody(JsonSerializer.Deserialize<TokenResponse>(body));
            }
        }
    }

    /// <summary>
    /// Exchanges an authorization code for a token, proving the request with its PKCE code
    /// verifier (RFC 7636).
    /// </summary>
    public class SimplePkceAccessTokenProvider : IOauth2AccessTokenProvider
    {
        private readonly string _code;
        private readonly OAuthClientConfig _config;
        private readonly Uri _redirectUri;
        private readonly HttpClient _http;
        private readonly string _codeVerifier;
        private ObsaDexAccessToken _token;

        public SimplePkceAccessTokenProvider(string code, OAuthClientConfig config, Uri redirectUri, HttpClient http, string codeVerifier)
        {
            _code = code;
            _config = config;
            _redirectUri = redirectUri;
            _http = http;
            _codeVerifier = codeVerifier;
        }

        public async Task<AuthorizationHeaders> GetAuthorizationHeadersAsync()
        {
            _token = _token ?? await ObsaDexAccessTokenHelper.RequestTokenAsync(_http, _config, new Dictionary<string, string>
            {
                ["grant_type"] = "authorization_code",
                ["code"] = _code,
                ["redirect_uri"] = _redirectUri.AbsoluteUri,
                ["code_verifier"] = _codeVerifier,
            }).ConfigureAwait(false);
            return new AuthorizationHeaders(_token);
        }
    }

    /// <summary>
    /// Hands out a token, renewing it with its refresh token once it has expired.
    /// </summary>
    public class RefreshTokenAccessTokenProvider : IOauth2AccessTokenProvider
    {
        private readonly OAuthClientConfig _config;
        private readonly HttpClient _http;
        private ObsaDexAccessToken _token;

        public RefreshTokenAccessTokenProvider(ObsaDexAccessToken token, OAuthClientConfig config, HttpClient http)
        {
            _token = token;
            _config = config;
            _http = http;
        }

        public async Task<AuthorizationHeaders> GetAuthorizationHeadersAsync()
        {
            if (_token.IsExpired())
            {
                _token = await ObsaDexAccessTokenHelper.RequestTokenAsync(_http, _config, new Dictionary<string, string>
                {
                    ["grant_type"] = "refresh_token",
                    ["refresh_token"] = _token.RefreshToken,
                }).ConfigureAwait(false);
            }
            return new AuthorizationHeaders(_token);
        }
    }
}
