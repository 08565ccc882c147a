/*
 * Environment that points update checks at the fixed live server URI.
 */
namespace TorroTro.ServerEnvironmentInternals
{
    internal class Live : IServerEnvironment
    {
        System.Uri IServerEnvironment.GetServerUri()
        {
            return RestServerUri.Live;
        }
    }
}
