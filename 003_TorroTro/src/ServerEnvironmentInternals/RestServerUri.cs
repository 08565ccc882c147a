/*
 * Holds the fixed base URIs that the Dev, Stage and Live environments return.
 */
namespace TorroTro.ServerEnvironmentInternals
{
    internal static class RestServerUri
    {
        public static System.Uri Dev = new System.Uri("https://updates-dev.example");
        public static System.Uri Stage = new System.Uri("https://updates-stage.example");
        public static System.Uri Live = new System.Uri("https://updates.example");
    }
}
