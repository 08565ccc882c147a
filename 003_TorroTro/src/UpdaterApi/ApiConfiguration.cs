using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace ObsaDex.Api.Common
{
    /// <summary>
    /// What every client of the maker's web APIs is configured with.
    /// </summary>
    public abstract class ApiConfiguration
    {
        protected ApiConfiguration(IOauth2AccessTokenProvider accessTokenProvider)
        {
            AccessTokenProvider = accessTokenProvider;
        }

        /// <summary>
        /// Null for services that take anonymous calls, as the update check does.
        /// </summary>
        public IOauth2AccessTokenProvider AccessTokenProvider { get; }
    }
}
