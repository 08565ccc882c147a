/*
 * Finds installed .NET Framework versions by walking the NDP registry key under HKLM. Each version
 * subkey, and its Client and Full children, is checked for Install = 1 and a parsable Version
 * value, falling back to the subkey name. GetHighestDotNetVersion reports the maximum of these for
 * update requests.
 */
using TorroTro.CheckForUpdates;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Microsoft.Win32;

namespace TorroTro.Utilities
{
    internal class DotNetRegistryReader : IDotNetRegistryReader
    {
        /// <summary>
        /// Null when the NDP key is absent, in which case no versions are found; can be replaced to
        /// supply a different registry tree.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields",
			Justification = "Internal field is used for testing purposes only")]
        internal IRegistryKey DotnetRegistryKey;

        public DotNetRegistryReader()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");
            if (key != null)
            {
                DotnetRegistryKey = new RegistryKeyWrapper(key);
            }
        }

        public string GetHighestDotNetVersion()
        {
            IEnumerable<Version> versions = GetInstalledDotNetVersions();

            // No versions, including a missing NDP key, means an exception rather than an empty
            // result.
            if (versions.Count() == 0)
            {
                throw new CheckForUpdatesException("Could not find any dotnet installation.");
            }

            // Compared as Version objects, so 4.10 ranks above 4.8 even though it sorts lower as
            // text.
            return versions.Max().ToString();
        }

        public IEnumerable<Version> GetInstalledDotNetVersions()
        {
            var installedDotNetVersions = new Collection<Version>();

            if (DotnetRegistryKey == null)
            {
                return installedDotNetVersions;
            }

            foreach (string subVersionName in DotnetRegistryKey.GetSubKeyNames())
            {
                // The version key itself is checked, not only its Client and Full children;
                // duplicates across them are dropped when added.
                AddInstalledDotNetVersion(DotnetRegistryKey.OpenSubKey(subVersionName), subVersionName, installedDotNetVersions);

                IRegistryKey subKey = DotnetRegistryKey.OpenSubKey(subVersionName);

                if (subKey != null)
                {
                    AddInstalledDotNetVersion(subKey.OpenSubKey("Client"), subVersionName, installedDotNetVersions);
                    AddInstalledDotNetVersion(subKey.OpenSubKey("Full"), subVersionName, installedDotNetVersions);
                }
            }

            return installedDotNetVersions;
        }

        public void AddInstalledDotNetVersion(IRegistryKey parentKey, string subVersionName, Collection<Version> installedDotNetVersions)
        {
            // Install is compared as invariant text, so a DWORD 1 and a string "1" both qualify; a
            // missing Install value skips the key.
            if (parentKey == null || Convert.ToString(parentKey.GetValue("Install"), CultureInfo.InvariantCulture) != "1")
            {
                return;
            }

            Version version;
            if (!Version.TryParse(Convert.ToString(parentKey.GetValue("Version"), CultureInfo.InvariantCulture), out version))
            {
                // Falls back to the subkey name with every "v" removed: "v4.0" parses as 4.0,
                // while "v4" fails because Version needs at least two parts.
                if (!Version.TryParse(subVersionName.Replace("v", ""), out version))
                {
                    return;
                }
            }

            // Version equality is by components, so 4.0 found under both Client and Full is stored
            // once.
            if (!installedDotNetVersions.Contains(version))
            {
                installedDotNetVersions.Add(version);
            }
        }
    }
}
