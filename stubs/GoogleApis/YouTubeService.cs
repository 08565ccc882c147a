// Stand-in for the Google.Apis.YouTube.v3 package, which the package registry here does not
// serve: only the OAuth scope the product's files name.
namespace Google.Apis.YouTube.v3
{
    public class YouTubeService
    {
        public class Scope
        {
            /// <summary>Manage the user's YouTube account.</summary>
            public static string Youtube = "https://www.googleapis.com/auth/youtube";
        }
    }
}
