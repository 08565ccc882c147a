using System;

namespace ObsaDex.CloudServices.OAuthAccessTokenProvider
{
    /// <summary>
    /// Defines the HTTP header names and other relevant constants.
    /// </summary>
    public class OAuthConstants
    {
        /// <summary>
        /// Defines the OAuth version path
        /// </summary>
        public static readonly String OAuthVersionPath = "/OAuth/2/31-V2/";

        /// <summary>
        /// Delimiters used for separated scopes
        /// </summary>
        public class ScopesDelimiters
        {
            /// <summary>
            /// Comma delimited scopes
            /// </summary>
            public static String Comma => ",";

            /// <summary>
            /// Space delimited scopes as specified by OAuth
            /// </summary>
            public static String Space => " ";
        }

        /// <summary>
        /// HeaderNames
        /// </summary>
        public static class HeaderNames
        {
            /// <summary>
            /// The On-Behalf-Of header is passed from services, it indicates the original 
            /// access token on whose behalf a call was made.
            /// </summary>
            public static string OnBehalfOf => "On-Behalf-Of";

            /// <summary>
            /// The Authorization header is used to pass headers from a service to another one.
            /// The authorization header MUST have a value in the form 'Bearer TOKEN_VALUE'.
            /// </summary>
            public static string Authorization => "Authorization";

            /// <summary>
            /// The token value used in request header bearer flow 
            /// </summary>
            public static string Bearer => "Bearer";
        }
    }
}
