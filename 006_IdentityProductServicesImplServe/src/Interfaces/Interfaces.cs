using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Identity.Product.Services.Model;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace Identity.Product.Services.Interfaces
{
    /// <summary>
    /// The sign-in service: tokens, the user's profile, the trial survey and e-mail.
    /// </summary>
    public interface IServerAccess
    {
        Task<Token> GetTokenAsync(string authcode, Uri redirectUri, string codeVerifier);
        Token GetDebugEnvironmentToken(string envVariable);
        Task<Token> GetTokenAsync(UserProfile profile);
        Task<User> GetUserAsync(UserProfile profile);
        Task<Survey> GetSurveyAsync(ProductData product, UserProfile profile);
        Task<bool> SendSurveyAsync(ProductData product, UserProfile profile);
        Task<bool> SendEmailAsync(ProductData product, UserProfile profile);
        void GetAccessToken(UserProfile profile);
    }

    public interface IJwtToModelTokenConverter
    {
        Token Convert(ObsaDexAccessToken token);
    }

    /// <summary>
    /// The product's token from an access token, with the user's id and activation read from
    /// the JWT's claims.
    /// </summary>
    public class JwtToModelTokenConverter : IJwtToModelTokenConverter
    {
        public Token Convert(ObsaDexAccessToken token)
        {
            var claims = new JwtSecurityTokenHandler().ReadJwtToken(token.AccessToken).Claims.ToList();
            string Claim(string type) => claims.FirstOrDefault(c => c.Type == type)?.Value;
            bool.TryParse(Claim(ObsaDexAccessTokenHelper.ActivatedClaim), out var isActivated);
            return new Token
            {
                AccessToken = token.AccessToken,
                RefreshToken = token.RefreshToken,
                CreationTime = token.CreationTime,
                ExpiresIn = token.ExpiresIn,
                Scope = token.Scope,
                TokenType = token.TokenType,
                ObsaDexId = Claim(ObsaDexAccessTokenHelper.ObsaDexIdClaim),
                IsActivated = isActivated,
            };
        }
    }

    public interface IHttpClientFactory
    {
        HttpClient GetHttpClient();
    }

    /// <summary>One HttpClient for the process, as HttpClient is meant to be shared.</summary>
    public class HttpClientFactory : IHttpClientFactory
    {
        private static readonly HttpClient Client = new HttpClient();

        public HttpClient GetHttpClient() => Client;
    }
}
