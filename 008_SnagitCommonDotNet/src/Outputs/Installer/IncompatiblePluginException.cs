/*
 * Exception for a plugin package that does not match the host, with a flag the installer maps to
 * the newer-plugin or older-plugin message.
 */
using System;

namespace SnagitCommonDotNet.Outputs.Installer
{
    [Serializable]
    class IncompatiblePluginException : Exception
    {
        public bool PluginIsNewer { get; }

        public IncompatiblePluginException(bool pluginIsNewer)
            : base()
        {
            PluginIsNewer = pluginIsNewer;
        }
    }
}
