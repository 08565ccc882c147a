/*
 * Installs the default outputs and uninstalls outputs, either all at once or by plugin id.
 */
namespace SnagitCommonDotNet.Outputs.Installer
{
    public interface ISilentOutputInstaller
    {
        void InstallDefaultOutputs();
        void UninstallOutputs();
        void UninstallOutput(string pluginId);
    }
}
