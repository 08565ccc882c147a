/*
 * Connects an identity client to its authorization server and profile service. It exchanges PKCE
 * authorization codes for tokens, renews an expired access token stored on a user profile, and
 * calls a profile API to read user data and surveys and to store trial survey answers and trial
 * email requests. Profile-based async calls first go through RefreshAccessTokenAsync, which may
 * overwrite the profile's shared Token in place, and only then build a ProfileApi. Each ProfileApi
 * gets a fresh HTTP client from the factory and its base URL from the server URI in settings.
 */
using System;
using System.Globalization;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Identity.Product.Services.Impl.ServerUri;
using Newtonsoft.Json;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;
using ObsaDex.Logging;
using Identity.Product.Services.Impl.ServerAccess.Profile;
using Microsoft.IdentityModel.Tokens;
using Identity.Product.Services.Interfaces;
using Identity.Product.Services.Model;
using Identity.Product.UI.Interfaces;
using Identity.Product.UI.Utils;
using Newtonsoft.Json.Linq;
using static NeverTranslateNS.NeverTranslateClass;

namespace Identity.Product.Services.Impl.ServerAccess
{
	/// <summary>
	/// Serves both as the server-access implementation and as the connection check through
	/// Available.
	/// </summary>
	internal sealed class ObsaDexServer : IServerAccess, IConnection
	{
		private readonly OAuth2Credentials _oauthCredentials;
		private readonly IJwtToModelTokenConverter _jwtConverter;
		private readonly IHttpClientFactory _httpClientFactory;

		public ObsaDexServer(OAuth2Credentials credentials, IJwtToModelTokenConverter jwtConverter, IHttpClientFactory httpClientFactory)
		{
			_oauthCredentials = credentials;
			_jwtConverter = jwtConverter;
			_httpClientFactory = httpClientFactory;
		}

		/// <summary>
		/// Delegates to the static connection helper, so it needs no instance state.
		/// </summary>
		public bool Available() => Identity.Product.UI.Utils.Connection.Available();

		public async Task<Identity.Product.Services.Model.Token> GetTokenAsync(string authcode, Uri redirectUri, string codeVerifier)
		{
			return await GetAuth0TokenAsync(authcode, redirectUri, codeVerifier);
		}

		public Identity.Product.Services.Model.Token GetDebugEnvironmentToken(string envVariable)
		{
			// The variable is read from the User target only, so a value set just in the process
			// environment is not seen. An unset variable yields null, which System.Text.Json
			// rejects with ArgumentNullException.
			var deserializeTokenResponse = System.Text.Json.JsonSerializer.Deserialize<TokenResponse>(Environment.GetEnvironmentVariable(envVariable,EnvironmentVariableTarget.User));
			
			var stsAccessToken = ObsaDexAccessTokenHelper.ConvertFromStsTokenResponseBody(deserializeTokenResponse);
			// The body is first reshaped into an STS access token, then passed through the same
			// JWT converter that the PKCE path uses.
			return _jwtConverter.Convert(stsAccessToken);
		}

		private async Task<Identity.Product.Services.Model.Token> GetAuth0TokenAsync(string authcode, Uri redirectUri, string codeVerifier)
        {
			Log.Verbose(NeverTranslate("GetAuth0TokenAsync"));
			var config = OAuthObjectFactory.OAuthClientConfig(_oauthCredentials);
			var clientFromHttpFactory = _httpClientFactory.GetHttpClient();
			
			// The authorization code and code verifier go to the provider for the exchange. The
			// access token from its header result is converted by the JWT converter, not by the
			// local Convert used for profile tokens.
			var provider = new SimplePkceAccessTokenProvider(authcode, config, redirectUri, clientFromHttpFactory, codeVerifier);
			return _jwtConverter.Convert((await provider.GetAuthorizationHeadersAsync()).AccessToken);
		}

		public async Task<Identity.Product.Services.Model.Token> GetTokenAsync(UserProfile profile)
		{
			// If the stored token is still valid, this just converts the profile's current token
			// back into a model Token.
			return await ConvertAsync(await RefreshAccessTokenAsync(profile));
		}

		public async Task<Identity.Product.Services.Model.User> GetUserAsync(UserProfile profile)
		{
			Log.Verbose(NeverTranslate("GetUserAsync"));
			var accessToken = await RefreshAccessTokenAsync(profile);
			var clientFromHttpFactory = _httpClientFactory.GetHttpClient();
			var profileClient =
				new Identity.Product.Services.Impl.ServerAccess.Profile.ProfileApi(new ProfileApiConfiguration(OAuthObjectFactory.AccessTokenProvider(accessToken, _oauthCredentials, clientFromHttpFactory)), clientFromHttpFactory){BaseUrl = MyAccount.Instance.GetServerUriFromSettings().AbsoluteUri};
			// An empty or null profile name falls back to the profile's default name.
			var profileName = string.IsNullOrEmpty(profile.User.ProfileName) ? NeverTranslate(profile.DefaultProfileName) : profile.User.ProfileName;
			Log.Info(NeverTranslate("Profile URL: " + profileClient.BaseUrl + "; Name: " + profileName));

			// ObsaDexId is read after the refresh, so it comes from the token that
			// RefreshAccessTokenAsync may have just copied into profile.Token.
			return ConvertObjectToUser(await profileClient.GetProfileAsync(profile.Token.ObsaDexId, profileName), profileName);
		}

		private async Task<ObsaDexAccessToken> RefreshAccessTokenAsync(UserProfile profile)
		{
			Log.Verbose(NeverTranslate("RefreshAccessTokenAsync"));
			// Builds the provider token from the profile's stored values and asks the provider for
			// a new one only when it has expired.
			var accessToken = OAuthObjectFactory.ObsaDexAccessToken(profile);
			if(accessToken.IsExpired())
			{
				Log.Info(NeverTranslate("Access token expired - getting new token"));
				var clientFromHttpFactory = _httpClientFactory.GetHttpClient();
				var provider = OAuthObjectFactory.AccessTokenProvider(accessToken, _oauthCredentials, clientFromHttpFactory);
				var freshAccessToken = (await provider.GetAuthorizationHeadersAsync()).AccessToken;
				var currentToken = profile.Token;
				var freshToken = await ConvertAsync(freshAccessToken);
				// The fresh values are copied into the existing Token object instead of replacing
				// it, so anything holding profile.Token sees the new values. The conversion
				// happens before the copy, so a failed conversion leaves the old token untouched.
				currentToken.Copy(freshToken);
				return freshAccessToken;
			}
			return accessToken;
		}
		
		public async Task<Identity.Product.Services.Model.Survey> GetSurveyAsync(ProductData product, UserProfile profile)
		{
            // Returns an empty Survey without any network call when no survey is wanted. For
            // example, [" "] returns early, while ["a", " "] goes on and asks for "a", because
            // only the first entry is ever used.
            if(product.SurveysWanted == null || product.SurveysWanted.Count == 0 || (product.SurveysWanted.Count == 1 && string.IsNullOrWhiteSpace(product.SurveysWanted[0])))
            {
				return new Identity.Product.Services.Model.Survey();
			}
			var accessToken = await RefreshAccessTokenAsync(profile);
			var clientFromHttpFactory = _httpClientFactory.GetHttpClient();
			var survey = await new Identity.Product.Services.Impl.ServerAccess.Profile.ProfileApi(new ProfileApiConfiguration(OAuthObjectFactory.AccessTokenProvider(accessToken, _oauthCredentials,clientFromHttpFactory)), clientFromHttpFactory){BaseUrl = MyAccount.Instance.GetServerUriFromSettings().AbsoluteUri}.GetSurveyAsync(product.SurveysWanted[0], profile.Token.ObsaDexId, product.Name);
			return Convert(survey);
		}

		public async Task<bool> SendSurveyAsync(ProductData product, UserProfile profile)
		{
			Log.Verbose(NeverTranslate("SendSurveyAsync"));
			// The null-conditional chain returns false for a null profile, a null survey, null
			// responses or an empty response list.
			if (profile?.Survey?.SurveyResponses == null || profile.Survey?.SurveyResponses?.Count == 0)
			{
				Log.Warning(NeverTranslate("No Survey responses"));
				return false;
			}

			// Any survey not named "trial" returns false without contacting the server.
			if (profile.Survey.Name != NeverTranslate("trial"))
				return false;  // We currently only support sending the trial survey

			var accessToken = await RefreshAccessTokenAsync(profile);
			var clientFromHttpFactory = _httpClientFactory.GetHttpClient();
			var profileClient = new Identity.Product.Services.Impl.ServerAccess.Profile.ProfileApi(new ProfileApiConfiguration(OAuthObjectFactory.AccessTokenProvider(accessToken, _oauthCredentials,clientFromHttpFactory)), clientFromHttpFactory);
			profileClient.BaseUrl = MyAccount.Instance.GetServerUriFromSettings().AbsoluteUri;

			// Only the first response is sent. Language is the two-letter code of the UI culture,
			// for example "en" for en-US.
			var trialSurveyRequestModel = new TrialSurveyRequestModel()
			{
				QuestionText = profile.Survey.SurveyResponses[0].QuestionText,
				AnswerText = profile.Survey.SurveyResponses[0].AnswerText,
				ClientId = product.Credentials.ClientIdentifier,
				Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
				Product = product.Name,
				Platform = Platform.Windows.ToString()
			};
			// If the store call fails, its exception propagates to the caller instead of this
			// method returning false.
			await profileClient.StoreSurveyAsync(trialSurveyRequestModel).ConfigureAwait(false);

			return true;
		}

		public async Task<bool> SendEmailAsync(ProductData product, UserProfile profile)
		{
			Log.Verbose(NeverTranslate("SendEmailAsync"));

			var accessToken = await RefreshAccessTokenAsync(profile);
			var clientFromHttpFactory = _httpClientFactory.GetHttpClient();
			var profileClient = new Identity.Product.Services.Impl.ServerAccess.Profile.ProfileApi(new ProfileApiConfiguration(OAuthObjectFactory.AccessTokenProvider(accessToken, _oauthCredentials,clientFromHttpFactory)), clientFromHttpFactory);
			profileClient.BaseUrl = MyAccount.Instance.GetServerUriFromSettings().AbsoluteUri;

			var trialEmailRequestModel = new TrialEmailRequestModel()
			{
				ClientId = product.Credentials.ClientIdentifier,
				Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
				Platform = Platform.Windows.ToString(),
				Product = product.Name
			};
			await profileClient.StoreEmailAsync(trialEmailRequestModel).ConfigureAwait(false);
			return true;
		}

		private static Identity.Product.Services.Model.Survey Convert(SurveyControllerResponseModel surveyResponses)
		{
			var response = new Identity.Product.Services.Model.Survey() {Name = surveyResponses.SurveyId};
			// Copies each question and answer pair in server order and uses the server's SurveyId
			// as the survey name.
			foreach(var surveyResponse in surveyResponses.SurveyResponses)
			{
				response.SurveyResponses.Add(new SurveyResponse() { AnswerText = surveyResponse.AnswerText, QuestionText = surveyResponse.QuestionText });

			}
			return response;
		}

		private static Identity.Product.Services.Model.User ConvertObjectToUser(object apiResponse,string profileName)
		{
			try
			{
				// The API result is turned back into JSON text through ToString and then
				// deserialized. A JSON "null" makes user null, and the NullReferenceException on
				// the next line is caught, so the caller gets an empty User.
				var user = JsonConvert.DeserializeObject<Identity.Product.Services.Model.User>(apiResponse.ToString());
				user.ProfileName = profileName;
				return user;
			}
			catch(Exception e)
			{
				Log.Exception(e);
				return new Identity.Product.Services.Model.User();
			}
		}

		/// <summary>
		/// This is a synchronous version of RefreshAccessTokenAsync: it blocks on .Result, which
		/// wraps provider failures in AggregateException. Its only output is the change to
		/// profile.Token.
		/// </summary>
		public void GetAccessToken(UserProfile profile)
		{
			Log.Verbose(NeverTranslate("GetAccessToken"));
			var accessToken = OAuthObjectFactory.ObsaDexAccessToken(profile);
			if(accessToken.IsExpired())
			{
				Log.Info(NeverTranslate("Access token expired - getting new token"));
				
				var clientFromHttpFactory = _httpClientFactory.GetHttpClient();
				var provider  = OAuthObjectFactory.AccessTokenProvider(accessToken, _oauthCredentials, clientFromHttpFactory);
			
				profile.Token.Copy(Convert(provider.GetAuthorizationHeadersAsync().Result.AccessToken));
			}
		}

		/// <summary>
		/// Wraps the synchronous conversion in an already-completed task, so callers can await it.
		/// </summary>
		private static Task<Identity.Product.Services.Model.Token> ConvertAsync(ObsaDexAccessToken token)
		{
			var tcs = new TaskCompletionSource<Identity.Product.Services.Model.Token>();
			tcs.SetResult(Convert(token));
			return tcs.Task;
		}
		
		private static Identity.Product.Services.Model.Token Convert(ObsaDexAccessToken token)
		{
			// A null token gives an empty Token instead of throwing.
			if(token == null)
				return new Identity.Product.Services.Model.Token();
			// TryParse is case-insensitive: "True" or "true" give true, while null or "yes" leave
			// isActivated false.
			bool.TryParse(token.IsActivated, out bool isActivated);

			return new Identity.Product.Services.Model.Token()
			{
				AccessToken = token.AccessToken,
				RefreshToken = token.RefreshToken,
				CreationTime = token.CreationTime,
				ExpiresIn = token.ExpiresIn,
				Scope = token.Scope,
				TokenType = token.TokenType,
				ObsaDexId = token.ObsadexId,
				IsActivated = isActivated
			};
		}

		/// <summary>
		/// Its single member makes the Platform field of both trial requests always the string
		/// "Windows".
		/// </summary>
		private enum Platform
		{
			Windows
		}
    }
}
