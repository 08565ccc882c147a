/*
 * Reads a plugin package: verification, the plugin id, and paths to the main DLL and to all plugin
 * DLLs.
 */
using SnagitCommonDotNet.FileUtilities;
using ObsaDex.Logging;

namespace SnagitCommonDotNet.Outputs.Utilities
{
    public interface IPluginMetadataReader
    {
        void VerifyPluginPackage();
        string GetPluginId();
        string GetMainPluginDllPath();
        string[] GetAllPluginDllPaths();
    }
}
