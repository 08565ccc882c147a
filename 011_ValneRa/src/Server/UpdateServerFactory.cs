using System;
using System.Configuration;
using System.Reflection;
using TorroTroUtilities;

namespace ValneRa.Server
{
    static class UpdateServerFactory
    {
        /// <summary>
        /// Only an "UpdateServer" app setting containing "MockServer" goes through reflection. Any
        /// other value, or a missing key, gives the live web service.
        /// </summary>
        public static IUpdateServer GetUpdateServer()
        {
            string appSetting = ConfigurationManager.AppSettings["UpdateServer"] ?? "None Found!";  // expects assemblyName!Namespace.Class

            if (appSetting.Contains("MockServer"))
            {
                // This reads Settings.UpdateServer, which comes from the executing assembly's
                // config file, not from ConfigurationManager. That value must contain "!" or index
                // [1] throws. For example, "Asm!ValneRa.Server.MockServer" gives assembly "Asm"
                // and type "ValneRa.Server.MockServer".
                string assemblyName = Settings.UpdateServer.Split('!')[0].Trim();
                string typeName = Settings.UpdateServer.Split('!')[1].Trim();

                Assembly assembly = String.IsNullOrEmpty(assemblyName) ? null : Assembly.Load(assemblyName);
                // CreateInstance returns null when the type is not found. The cast throws if the
                // type does not implement IUpdateServer.
                IUpdateServer updateServer = (assembly == null || string.IsNullOrEmpty(typeName)) ? null : (IUpdateServer)assembly.CreateInstance(typeName);

                if (updateServer == null)
                {
                    throw new TypeLoadException($"Unable to load IConnectionStrategy type {typeName}");
                }
                else
                {
                    return updateServer;
                }
            }
            else 
            {
                return new ObsaDexWebService();
            }
        }

    }
}
