/*
 * Installer contract that adds uninstall by plugin id and a completion event to the interop
 * operations.
 */
using System;

namespace SnagitCommonDotNet.Outputs.Installer
{
    public interface IOutputInstaller : IOutputInstallerInterop
    {
        bool UninstallOutput(string pluginId);

        event EventHandler InstallationComplete;
    }
}
