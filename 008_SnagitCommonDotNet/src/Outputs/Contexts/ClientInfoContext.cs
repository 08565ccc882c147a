/*
 * Supplies OAuth client credentials to plugins by plugin id. One fixed id gets a client id, a
 * client secret and two scopes (YouTube and user email); every other id gets null.
 */
using System.Collections.Generic;
using Google.Apis.YouTube.v3;
using ObsaDex.ExtensibilityFramework.Plugins;

namespace SnagitCommonDotNet.Outputs.Contexts
{
    public class ClientInfoContext : IClientInfoContext
    {
        public OAuthCredentials GetPluginCredentials(string pluginId)
        {
            if (pluginId == "{841BFDCA-6A9A-4EBC-BC7E-194AA5DCE428}")
            {
                var result = new OAuthCredentials()
                {
                    OAuthClientID = "<youtube-oauth-client-id>",
                    OAuthClientSecret = "<youtube-oauth-client-secret>",
                    Scopes = new List<string> { YouTubeService.Scope.Youtube, "https://www.googleapis.com/auth/userinfo.email" }
                };

                return result;
            }

            // Callers must handle null. The match above is an exact, case-sensitive string
            // comparison, so a null id or the same id in different case also lands here.
            return null;
        }
    }
}
