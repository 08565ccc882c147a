/*
 * Environment that points update checks at the fixed staging server URI.
 */
namespace TorroTro.ServerEnvironmentInternals
{
    internal class Stage : IServerEnvironment
    {
        System.Uri IServerEnvironment.GetServerUri()
        {
            return RestServerUri.Stage;
        }
    }
}
