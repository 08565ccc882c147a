/*
 * Reports runtime facts for update requests: the OS version from Environment, bitness from pointer
 * size (8 bytes gives "64", anything else "32"), and the UI culture's three-letter Windows
 * language name.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace TorroTro.CheckForUpdates
{
    [ExcludeFromCodeCoverage]
    internal class ProductRuntimeContext : IProductRuntimeContext
    {
        public string GetOSVersion()
        {
            return Environment.OSVersion.Version.ToString();
        }

        public string GetProcessBitness()
        {
	        return IntPtr.Size == 8 ? "64" : "32";
        }

        public string GetProductLanguage()
        {
	        return CultureInfo.CurrentUICulture.ThreeLetterWindowsLanguageName;
        }
    }
}
