using System.Threading.Tasks;

namespace ObsaDex.CloudServices.OAuthAccessTokenProvider
{
    /// <summary>
    /// Supplies the OAuth 2 access token that a service client sends with its calls.
    /// </summary>
    public interface IOauth2AccessTokenProvider
    {
        Task<AuthorizationHeaders> GetAuthorizationHeadersAsync();
    }

    /// <summary>
    /// The headers a call carries: the access token as a bearer authorization.
    /// </summary>
    public class AuthorizationHeaders
    {
        public AuthorizationHeaders(ObsaDexAccessToken accessToken)
        {
            AccessToken = accessToken;
        }

        public ObsaDexAccessToken AccessToken { get; }

        public string Authorization => OAuthConstants.HeaderNames.Bearer + " " + AccessToken.AccessToken;
    }
}
