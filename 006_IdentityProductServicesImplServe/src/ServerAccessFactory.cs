using Identity.Product.Services.Impl.ServerAccess;
using Identity.Product.Services.Interfaces;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace Identity.Product.Services.Impl
{
    /// <summary>
    /// The product's way in: the sign-in service client for its registered client.
    /// </summary>
    public static class ServerAccessFactory
    {
        public static IServerAccess Create(OAuth2Credentials credentials) =>
            new ObsaDexServer(credentials, new JwtToModelTokenConverter(), new HttpClientFactory());
    }
}
