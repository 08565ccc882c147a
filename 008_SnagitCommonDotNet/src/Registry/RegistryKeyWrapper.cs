using Microsoft.Win32;

namespace SnagitCommonDotNet.Registry
{
    /// <summary>
    /// IRegistryKeyWrapper over Microsoft.Win32.Registry.
    /// </summary>
    public class RegistryKeyWrapper : IRegistryKeyWrapper
    {
        public object GetValue(RegistryHive hive, RegistryView view, string path, string name, object defaultValue)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var key = baseKey.OpenSubKey(path))
            {
                return key?.GetValue(name, defaultValue) ?? defaultValue;
            }
        }

        public void SetValue(RegistryHive hive, RegistryView view, string path, string name, object value, RegistryValueKind kind)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var key = baseKey.CreateSubKey(path))
            {
                key.SetValue(name, value, kind);
            }
        }

        public bool KeyExists(RegistryHive hive, RegistryView view, string path)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var key = baseKey.OpenSubKey(path))
            {
                return key != null;
            }
        }

        public string[] GetSubKeyNames(RegistryHive hive, RegistryView view, string path)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            using (var key = baseKey.OpenSubKey(path))
            {
                return key?.GetSubKeyNames() ?? new string[0];
            }
        }

        public void CreateKey(RegistryHive hive, RegistryView view, string path)
        {
            using (var baseKey = RegistryKey.OpenBaseKey(hive, view))
            {
                baseKey.CreateSubKey(path)?.Dispose();
            }
        }
    }
}
