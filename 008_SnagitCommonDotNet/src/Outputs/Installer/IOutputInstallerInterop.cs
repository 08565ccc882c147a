/*
 * Installs output packages, loads installed outputs by id, runs pending operations and reports
 * permission errors.
 */
namespace SnagitCommonDotNet.Outputs.Installer
{
    public interface IOutputInstallerInterop
    {
        void InstallOutput(string packageFilePath, bool showUI);
        void LoadInstalledOutput(string pluginId);
        void DoPendingOutputOperations();

        void ShowInstallPermissionsError();

    }
}
