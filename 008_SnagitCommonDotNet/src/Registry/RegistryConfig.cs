using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;

namespace SnagitCommonDotNet.Registry
{
    /// <summary>
    /// The product's settings in the registry, as their [ConfigItem] attributes describe them;
    /// a value that was never written reads as its default.
    /// </summary>
    public class RegistryConfig : IRegistryConfig
    {
        public bool GetValue(BoolItem item) => Convert.ToBoolean(Read(item), CultureInfo.InvariantCulture);
        public int GetValue(IntItem item) => Convert.ToInt32(Read(item), CultureInfo.InvariantCulture);
        public long GetValue(LongItem item) => Convert.ToInt64(Read(item), CultureInfo.InvariantCulture);
        public string GetValue(StringItem item) => Convert.ToString(Read(item), CultureInfo.InvariantCulture);

        public void SetValue(BoolItem item, bool value) => Write(item, value ? 1 : 0);
        public void SetValue(IntItem item, int value) => Write(item, value);
        public void SetValue(LongItem item, long value) => Write(item, value);
        public void SetValue(StringItem item, string value) => Write(item, value);

        public bool KeyExists(RegistryKeyPath keyPath, RegistryKeyRoot keyRoot)
        {
            using (var key = OpenBaseKey(keyRoot).OpenSubKey(GetRegistryPath(keyPath)))
            {
                return key != null;
            }
        }

        /// <summary>Writes the key's values (under HKCU) to a .reg file; false when the key is missing.</summary>
        public bool Export(RegistryKeyPath keyPath, string filePath)
        {
            using (var key = OpenBaseKey(RegistryKeyRoot.HKCU).OpenSubKey(GetRegistryPath(keyPath)))
            {
                if (key == null)
                {
                    return false;
                }
                var text = new StringBuilder("Windows Registry Editor Version 5.00\r\n\r\n");
                text.Append($"[HKEY_CURRENT_USER\\{GetRegistryPath(keyPath)}]\r\n");
                foreach (var name in key.GetValueNames())
                {
                    var value = key.GetValue(name);
                    text.Append($"\"{name}\"=");
                    switch (key.GetValueKind(name))
                    {
                        case RegistryValueKind.DWord:
                            text.Append($"dword:{(int)value:x8}\r\n");
                            break;
                        case RegistryValueKind.QWord:
                            text.Append("hex(b):" + string.Join(",", BitConverter.GetBytes((long)value).Select(b => b.ToString("x2"))) + "\r\n");
                            break;
                        default:
                            text.Append($"\"{Convert.ToString(value, CultureInfo.InvariantCulture).Replace("\\", "\\\\").Replace("\"", "\\\"")}\"\r\n");
                            break;
                    }
                }
                File.WriteAllText(filePath, text.ToString(), Encoding.Unicode);
                return true;
            }
        }

        /// <summary>Deletes the key (under HKCU) with everything below it.</summary>
        public void Delete(RegistryKeyPath keyPath)
        {
            OpenBaseKey(RegistryKeyRoot.HKCU).DeleteSubKeyTree(GetRegistryPath(keyPath), false);
        }

        public string GetRegistryPath(RegistryKeyPath keyPath)
        {
            switch (keyPath)
            {
                case RegistryKeyPath.SnagitVersion:
                    return $@"Software\ObsaDex\Snagit\{SnagitMajorVersion}";
                case RegistryKeyPath.SnagitUpdater:
                    return @"Software\ObsaDex\Updater";
                default:
                    throw new ArgumentOutOfRangeException(nameof(keyPath), keyPath, null);
            }
        }

        private const string SnagitMajorVersion = "23";

        private static RegistryKey OpenBaseKey(RegistryKeyRoot root) =>
            RegistryKey.OpenBaseKey(root == RegistryKeyRoot.HKLM ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, RegistryView.Default);

        private static ConfigItemAttribute Attribute(Enum item) =>
            item.GetType().GetField(item.ToString()).GetCustomAttributes(typeof(ConfigItemAttribute), false).Cast<ConfigItemAttribute>().Single();

        private object Read(Enum item)
        {
            var config = Attribute(item);
            using (var key = OpenBaseKey(config.KeyRoot).OpenSubKey(GetRegistryPath(config.KeyPath)))
            {
                return key?.GetValue(config.ValueName) ?? config.DefaultValue;
            }
        }

        private void Write(Enum item, object value)
        {
            var config = Attribute(item);
            using (var key = OpenBaseKey(config.KeyRoot).CreateSubKey(GetRegistryPath(config.KeyPath)))
            {
                key.SetValue(config.ValueName, value, config.Kind);
            }
        }
    }
}
