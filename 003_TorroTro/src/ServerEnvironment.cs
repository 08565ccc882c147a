/*
 * Hands out the server environment that decides where update checks go. Dev, Stage and Live return
 * shared singletons. Local returns a cached file-based environment and rebuilds it when a
 * different path is requested.
 */
namespace TorroTro
{
    public class ServerEnvironment
    {
        /// <summary>
        /// Not readonly, because Local replaces it whenever a different file path is asked for.
        /// </summary>
        private static IServerEnvironment _local = new ServerEnvironmentInternals.Local("file:///" + @"C:\LocalUpdater\updateResponse.xml");
        private static readonly IServerEnvironment _dev = new ServerEnvironmentInternals.Dev();
        private static readonly IServerEnvironment _stage = new ServerEnvironmentInternals.Stage();
        private static readonly IServerEnvironment _live = new ServerEnvironmentInternals.Live();

        public static IServerEnvironment Local(string filePath = "file:///C:/LocalUpdater/updateResponse.xml")
        {
            // The comparison is on the string form of the cached URI. A matching path returns the
            // same instance; any other string creates and caches a new Local.
            if (_local.GetServerUri().ToString() != filePath)
            {
                _local = new ServerEnvironmentInternals.Local(filePath);
            }
            return _local;
        }

        public static IServerEnvironment Dev()
        {
            return _dev;
        }

        public static IServerEnvironment Stage()
        {
            return _stage;
        }

        public static IServerEnvironment Live()
        {
            return _live;
        }
    }
}
