/*
 * Runs a full sign-in against a local server that is started on a free loopback port with its own
 * data folder. It first writes a profile and a survey into that folder. It then plays the
 * browser's part of an authorization-code exchange with PKCE, reading the code from the redirect's
 * Location header. With that code it gets a token and uses the same server access object for the
 * profile, the survey, the trial e-mail and a forced refresh. Last, it prints the server's
 * received.log and stops the server.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Identity.Product.Services.Impl;
using Identity.Product.Services.Impl.ServerUri;
using Identity.Product.Services.Model;
using ObsaDex.CloudServices.OAuthAccessTokenProvider;

namespace Examples
{
    /// <summary>
    /// Signs in against the CloudServer stand-in (started here on a free loopback port with its
    /// own data), reads the profile, fetches and sends the trial survey, sends the trial e-mail
    /// and forces a token refresh.
    /// </summary>
    internal static class IdentityExample
    {
        public static void Run()
        {
            var data = Path.Combine(Path.GetTempPath(), "identity-example-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(data, "surveys"));
            // The key demo-user and its display name and e-mail are what the profile request later
            // prints, by way of the token's user.
            File.WriteAllText(Path.Combine(data, "profiles.json"), "{\"demo-user\":{\"DisplayName\":\"Demo User\",\"Email\":\"demo@example.com\"}}");
            File.WriteAllText(Path.Combine(data, "surveys", "trial.json"),
                "{\"SurveyId\":\"trial\",\"SurveyResponses\":[{\"QuestionText\":\"What will you use it for?\",\"AnswerText\":\"Tutorials\"}]}");
            // Binding to port 0 lets the OS pick a free loopback port. The listener is stopped
            // right after its port is read, so the server can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var server = new CloudServer.Server(port, data);
            server.Start();
            // Sets the environment variable named by MyAccount.SettingName to the server's base
            // URL before any server access object is created.
            Environment.SetEnvironmentVariable(MyAccount.SettingName, server.BaseUrl);

            var credentials = new OAuth2Credentials { ClientId = "example-client", Authority = new Uri(server.BaseUrl) };
            var redirectUri = new Uri("http://127.0.0.1:1/signed-in");
            // This is the PKCE verifier in base64url form: the 16 GUID bytes give 24 base64
            // characters ending in "==", and after the padding is trimmed and '+' and '/' are
            // swapped for '-' and '_', 22 characters remain.
            var verifier = Convert.ToBase64String(Guid.NewGuid().ToByteArray()).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            string challenge;
            using (var sha = SHA256.Create())
            {
                // The S256 challenge is SHA-256 of the verifier's ASCII bytes: 32 bytes give 44
                // base64 characters with one '=', which trims to 43 base64url characters.
                challenge = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
            }

            // The browser's part: the authorize page redirects back with a code.
            var authorize = new OAuthClientConfig(credentials).AuthorizeEndpoint +
                $"?client_id=example-client&redirect_uri={Uri.EscapeDataString(redirectUri.AbsoluteUri)}&code_challenge={challenge}&code_challenge_method=S256&state=1";
            // Auto-redirect is off, so the authorize response's Location header can be read and
            // the redirect URI on port 1 is never actually contacted.
            using (var browser = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var location = browser.GetAsync(authorize).Result.Headers.Location;
                var code = HttpUtility.ParseQueryString(location.Query)["code"];
                Console.WriteLine("Authorization code received at " + location.GetLeftPart(UriPartial.Path));

                var serverAccess = ServerAccessFactory.Create(credentials);
                var profile = new UserProfile { DefaultProfileName = "default" };
                // The token exchange sends the original verifier, so the server can check it
                // against the challenge sent in the authorize request.
                profile.Token = serverAccess.GetTokenAsync(code, redirectUri, verifier).Result;
                Console.WriteLine($"Token for {profile.Token.ObsaDexId}, activated: {profile.Token.IsActivated}, expires in {profile.Token.ExpiresIn} s");

                profile.User = serverAccess.GetUserAsync(profile).Result;
                Console.WriteLine($"Profile {profile.User.ProfileName}: {profile.User.DisplayName} <{profile.User.Email}>");

                // SurveysWanted asks for the id "trial", the SurveyId written to
                // surveys/trial.json above; the client identifier matches the one in the authorize
                // request.
                var product = new ProductData { Name = "Demo", SurveysWanted = { "trial" }, Credentials = { ClientIdentifier = "example-client" } };
                profile.Survey = serverAccess.GetSurveyAsync(product, profile).Result;
                Console.WriteLine($"Survey {profile.Survey.Name}: {profile.Survey.SurveyResponses[0].QuestionText} {profile.Survey.SurveyResponses[0].AnswerText}");
                Console.WriteLine("Survey sent: " + serverAccess.SendSurveyAsync(product, profile).Result);
                Console.WriteLine("E-mail sent: " + serverAccess.SendEmailAsync(product, profile).Result);

                var before = profile.Token.AccessToken;
                // Moving CreationTime an hour into the past is what the following
                // GetTokenAsync(profile) is to treat as expired; the printout then compares the
                // new access token with the one saved just before.
                profile.Token.CreationTime = DateTime.UtcNow.AddHours(-1);
                serverAccess.GetTokenAsync(profile).Wait();
                Console.WriteLine($"Expired token refreshed: {profile.Token.AccessToken != before}, still for {profile.Token.ObsaDexId}");
                Console.Write("The service received:" + Environment.NewLine + File.ReadAllText(Path.Combine(data, "received.log")));
            }
            server.Stop();
        }
    }
}
