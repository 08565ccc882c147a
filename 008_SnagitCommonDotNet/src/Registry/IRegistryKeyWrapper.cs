using Microsoft.Win32;
using System.Linq;

namespace SnagitCommonDotNet.Registry
{
    /// <summary>
    /// Interface that abstracts away registry access
    /// </summary>
    public interface IRegistryKeyWrapper
    {
        /// <summary>
        /// Reads a value from the given registry key
        /// </summary>
        /// <returns>The stored value, or defaultValue</returns>
        object GetValue(RegistryHive hive, RegistryView view, string path, string name, object defaultValue);

        /// <summary>
        /// Writes a value to the given registry key
        /// </summary>
        void SetValue(RegistryHive hive, RegistryView view, string path, string name, object value, RegistryValueKind kind);

        /// <summary>
        /// Wrapper for RegistryKey.OpenBaseKey that checks if the key is there
        /// </summary>
        /// <param name="hive">Registry hive to use</param>
        /// <param name="view">Registry view to use</param>
        /// <param name="path">Registry path to use</param>
        /// <returns>Returns true if key exists</returns>
        bool KeyExists(RegistryHive hive, RegistryView view, string path);

        /// <summary>
        /// Members in the wrapper for RegistryKey which will retrieves all of the subkeys for the current key.
        /// </summary>
        string[] GetSubKeyNames(RegistryHive hive, RegistryView view, string path);

        /// <summary>
        /// Wrapper for RegistryKey.CreateSubKey method.
        /// </summary>
        void CreateKey(RegistryHive hive, RegistryView view, string path);
    }
}
