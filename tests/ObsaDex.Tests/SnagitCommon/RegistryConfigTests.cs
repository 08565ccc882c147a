/*
 * Checks RegistryConfig items against one registry key: defaults while the key is absent, stored
 * values after SetValue, a .reg export, and defaults again after the key is deleted.
 */
using System.IO;
using ObsaDex.Tests.Common;
using SnagitCommonDotNet.Registry;
using Xunit;

namespace ObsaDex.Tests.SnagitCommon
{
    [Collection("SnagitRegistry")]
    public class RegistryConfigTests
    {
        [Fact]
        public void ItemsReadTheirDefaultsUntilStoredAndAgainAfterDelete()
        {
            var config = new RegistryConfig();
            // Starts without the key, whatever an earlier run left behind.
            config.Delete(RegistryKeyPath.SnagitVersion);
            try
            {
                Assert.True(config.GetValue(BoolItem.AllowIdentity));
                Assert.Equal("", config.GetValue(StringItem.UserSettingsPath));
                // Reading defaults does not create the key.
                Assert.False(config.KeyExists(RegistryKeyPath.SnagitVersion, RegistryKeyRoot.HKCU));

                config.SetValue(BoolItem.DefaultOutputsInstalled, true);
                config.SetValue(StringItem.UserSettingsPath, @"D:\Settings");
                Assert.True(config.GetValue(BoolItem.DefaultOutputsInstalled));
                Assert.Equal(@"D:\Settings", config.GetValue(StringItem.UserSettingsPath));
                Assert.True(config.KeyExists(RegistryKeyPath.SnagitVersion, RegistryKeyRoot.HKCU));

                var exported = Path.Combine(MonoRun.NewTempDir(), "settings.reg");
                Assert.True(config.Export(RegistryKeyPath.SnagitVersion, exported));
                var text = File.ReadAllText(exported);
                Assert.Contains("\"DefaultOutputsInstalled\"=dword:00000001", text);
                // The export writes a bool as dword 1 and doubles the backslashes in strings.
                Assert.Contains("\"UserSettingsPath\"=\"D:\\\\Settings\"", text);
            }
            finally
            {
                // Deletes the key even if an assertion fails, so other tests in the collection
                // read defaults.
                config.Delete(RegistryKeyPath.SnagitVersion);
            }
            Assert.False(config.GetValue(BoolItem.DefaultOutputsInstalled));
            // With the key gone, Export returns false.
            Assert.False(config.Export(RegistryKeyPath.SnagitVersion, Path.Combine(MonoRun.NewTempDir(), "none.reg")));
        }
    }
}
