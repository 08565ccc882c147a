/*
 * Environment that points update checks at the fixed development server URI.
 */
namespace TorroTro.ServerEnvironmentInternals
{
    internal class Dev : IServerEnvironment
    {
        System.Uri IServerEnvironment.GetServerUri()
        {
            return RestServerUri.Dev;
        }
    }
}
