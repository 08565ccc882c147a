/*
 * Builds the OAuth library's objects from the product's model: a client configuration from the
 * credentials, a provider that renews the token with its refresh token, and the library's access
 * token copied field by field from a profile's token.
 */
using System.Net.Http;
using Identity.Product.Services.Model;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace Identity.Product.Services.Impl.ServerAccess
{
    /// <summary>
    /// Stateless: each call builds new objects and keeps nothing between calls.
    /// </summary>
    internal static class OAuthObjectFactory
    {
        /// <summary>
        /// A new configuration is made on each call, and AccessTokenProvider calls this too, so
        /// each provider gets its own configuration.
        /// </summary>
        public static OAuthClientConfig OAuthClientConfig(OAuth2Credentials credentials) => new OAuthClientConfig(credentials);

        /// <summary>A provider that renews the token with its refresh token once it has expired.</summary>
        public static IOauth2AccessTokenProvider AccessTokenProvider(ObsaDexAccessToken token, OAuth2Credentials credentials, HttpClient http) =>
            new RefreshTokenAccessTokenProvider(token, OAuthClientConfig(credentials), http);

        /// <summary>The profile's token in the OAuth library's form.</summary>
        public static ObsaDexAccessToken ObsaDexAccessToken(UserProfile profile) => new ObsaDexAccessToken
        {
            AccessToken = profile.Token.AccessToken,
            RefreshToken = profile.Token.RefreshToken,
            CreationTime = profile.Token.CreationTime,
            ExpiresIn = profile.Token.ExpiresIn,
            Scope = profile.Token.Scope,
            TokenType = profile.Token.TokenType,
            ObsadexId = profile.Token.ObsaDexId,
            IsActivated = profile.Token.IsActivated.ToString(),
        };
    }
}
