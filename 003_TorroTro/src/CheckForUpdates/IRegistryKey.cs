/*
 * Minimal registry-key surface, letting registry reads go through a replaceable object.
 */
namespace TorroTro.CheckForUpdates
{
    internal interface IRegistryKey
    {
        string[] GetSubKeyNames();

        object GetValue(string name);

        IRegistryKey OpenSubKey(string name);
    }
}
