/*
 * Holds the SOAP update-service endpoint URIs for the dev, stage and live server environments.
 */
using System;

namespace TorroTro.ServerEnvironmentInternals
{
    internal static class SoapServerUri
    {
        public static Uri Dev = new Uri("https://updater.dev.example/Update_deploy/Updates.asmx");
        public static Uri Stage = new Uri("https://updater.stage.example/Update_deploy/Updates.asmx");
        public static Uri Live = new Uri("https://updater.live.example/Update_deploy/Updates.asmx");
    }
}
