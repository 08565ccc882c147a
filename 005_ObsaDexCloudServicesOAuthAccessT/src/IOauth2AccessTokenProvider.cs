namespace ObsaDex.CloudServices.OAuthAccessTokenProvider
{
    /// <summary>
    /// Supplies the OAuth 2 access token that a service client sends with its calls.
    /// </summary>
    public interface IOauth2AccessTokenProvider
    {
    }
}
