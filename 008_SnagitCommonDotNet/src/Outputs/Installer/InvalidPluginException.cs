/*
 * Exception with no data that the output installer catches to discard a package and show the
 * invalid-plugin message.
 */
using System;

namespace SnagitCommonDotNet.Outputs.Installer
{
    [Serializable]
    class InvalidPluginException : Exception
    {
        public InvalidPluginException()
            : base()
        { }
    }
}
