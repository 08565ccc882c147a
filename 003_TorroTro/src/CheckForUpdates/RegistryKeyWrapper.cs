/*
 * Adapts a Microsoft.Win32 RegistryKey to IRegistryKey by forwarding each call, wrapping opened
 * subkeys so callers can walk the tree through the interface alone.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.Win32;

namespace TorroTro.CheckForUpdates
{
    [ExcludeFromCodeCoverage]
    internal class RegistryKeyWrapper : IRegistryKey
    {
        private readonly RegistryKey _registryKey;

        public RegistryKeyWrapper(RegistryKey registryKey)
        {
            _registryKey = registryKey;
        }

        public string[] GetSubKeyNames()
        {
            return _registryKey.GetSubKeyNames();
        }

        public object GetValue(string name)
        {
            return _registryKey.GetValue(name);
        }

        public IRegistryKey OpenSubKey(string name)
        {
            // A missing subkey yields null rather than a wrapper around null, so callers test the
            // returned IRegistryKey against null.
            RegistryKey subKey = _registryKey.OpenSubKey(name);
            
            if (subKey != null)
            {
                return new RegistryKeyWrapper(subKey);
            }

            return null;
        }
    }
}
