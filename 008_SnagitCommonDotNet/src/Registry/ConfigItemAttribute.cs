using System;
using Microsoft.Win32;

namespace SnagitCommonDotNet.Registry
{
    public enum RegistryKeyRoot
    {
        HKCU,
        HKLM
    }

    /// <summary>The product's registry keys (GetRegistryPath gives their paths).</summary>
    public enum RegistryKeyPath
    {
        SnagitVersion,
        SnagitUpdater
    }

    /// <summary>
    /// Where a setting lives and what it holds: its value name, kind, default, hive and key.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ConfigItemAttribute : Attribute
    {
        public ConfigItemAttribute(string valueName, RegistryValueKind kind, object defaultValue, RegistryKeyRoot keyRoot, RegistryKeyPath keyPath, bool encrypted)
        {
            ValueName = valueName;
            Kind = kind;
            DefaultValue = defaultValue;
            KeyRoot = keyRoot;
            KeyPath = keyPath;
            Encrypted = encrypted;
        }

        public string ValueName { get; }
        public RegistryValueKind Kind { get; }
        public object DefaultValue { get; }
        public RegistryKeyRoot KeyRoot { get; }
        public RegistryKeyPath KeyPath { get; }
        public bool Encrypted { get; }
    }

    /// <summary>Enum for integer values in the Registry.</summary>
    public enum IntItem
    {
    }

    /// <summary>Enum for 64-bit values in the Registry.</summary>
    public enum LongItem
    {
    }

    /// <summary>Enum for string values in the Registry.</summary>
    public enum StringItem
    {
        [ConfigItem(nameof(UserSettingsPath), RegistryValueKind.String, "", RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        UserSettingsPath = 0,

        [ConfigItem(nameof(PreviousLibraryLocation), RegistryValueKind.String, "", RegistryKeyRoot.HKCU, RegistryKeyPath.SnagitVersion, false)]
        PreviousLibraryLocation,
    }
}
