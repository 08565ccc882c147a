/*
 * Holds the four strings of an update reply, and lazily reads the "UpdateServer" setting from the
 * executing assembly's own config file, caching it and falling back to a built-in assembly!type
 * string.
 */
using System.Configuration;
using System.Reflection;
using TorroTroUtilities;

namespace ValneRa.Server
{
    public class UpdateData
    {
        public string DownloadLink { get; set; }
        public string InfoLink { get; set; }
        public string FileHashCode { get; set; }
        public string NextVersion { get; set; }
    }

    static class Settings
    {
        private static string _updateServer;
        public static string UpdateServer
        {
            get
            {
                if (string.IsNullOrEmpty(_updateServer))
                {
                    KeyValueConfigurationElement setting = GetSetting("UpdateServer");

                    // Format is assembly name, '!', full type name; an empty configured value
                    // leaves the cache empty, so it is read again on every access.
                    _updateServer = (setting == null) ? "RennoRex!ValneRa.Server.ObsaDexWebService" : setting.Value;
                }

                return _updateServer;
            }
        }

        private static KeyValueConfigurationElement GetSetting(string name)
        {
            // Open App.Config of executable
            string executablePath = Assembly.GetExecutingAssembly().Location;
            // Opens the file named after the assembly path plus ".config".
            Configuration config = ConfigurationManager.OpenExeConfiguration(executablePath);
            KeyValueConfigurationElement value = config.AppSettings.Settings[name];
            Logging.Info(string.Format("{0}={1} : {2}", name, value == null ? "Not found" : value.Value, executablePath));
            return value;
        }
    }
}
