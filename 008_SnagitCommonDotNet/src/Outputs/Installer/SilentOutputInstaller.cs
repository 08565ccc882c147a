/*
 * Installs and removes outputs with no dialogs. InstallDefaultOutputs works only while a registry
 * flag is unset. It installs each package file at the top level of the default outputs folder,
 * replacing any existing plugin folder with the same id and ignoring per-package failures, and
 * then sets the flag. Packages with an unsigned DLL are rejected because the signature check runs
 * with UI off. Uninstalls delete folders directly instead of using markers.
 */
using System.Linq;
using System.IO;
using SnagitCommonDotNet.Outputs.Utilities;
using SnagitCommonDotNet.Registry;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.Wrappers;

namespace SnagitCommonDotNet.Outputs.Installer
{
    /// <summary>
    /// For installing outputs without UI, such as during OS login
    /// </summary>
    internal sealed class SilentOutputInstaller : ISilentOutputInstaller
    {
        private readonly IRegistryConfig _registry;
        private readonly IDirectory _directory;
        private readonly ISnagitPaths _snagitPaths;
        private readonly OutputInstallerUtils _utils;

        public SilentOutputInstaller(IRegistryConfig registry, IDirectory directory, ISnagitPaths snagitPaths)
        {
            _registry = registry;
            _directory = directory;
            _snagitPaths = snagitPaths;
            // With a null message box factory, no prompt can appear from this installer.
            _utils = new OutputInstallerUtils(null, _directory);
        }

        public void InstallDefaultOutputs()
        {
            if(_registry.GetValue(BoolItem.DefaultOutputsInstalled))
            {
                return;
            }

            // Searches the top level only, with a pattern built from the package extension, for
            // example *.tscplugin.
            var outputPackages = _directory.GetFiles(_snagitPaths.DefaultOutputsDirectory, $"*{OutputInstaller.PackageExtension}", SearchOption.TopDirectoryOnly);
            foreach(var output in outputPackages)
            {
                try
                {
                    // A failing package does not stop the rest, and its failure is not recorded.
                    InstallOutput(output);
                }
                catch { }
            }

            // The flag is set even when some packages failed, so later calls skip those packages
            // too.
            _registry.SetValue(BoolItem.DefaultOutputsInstalled, true);
        }

        public void UninstallOutputs()
        {
            // Removes all installed outputs, then removes the root folder as well, but only when
            // no other subfolders remain in it.
            _directory.DeleteIfExists(_snagitPaths.OutputInstallDirectory);

            var rootOutputDirectory = _snagitPaths.OutputInstallRootDirectory;
            if (!_directory.GetDirectories(rootOutputDirectory).Any())
            {
                _directory.DeleteIfExists(rootOutputDirectory);
            }
        }

        public void UninstallOutput(string pluginId)
        {
            var outputDirectory = Path.Combine(_snagitPaths.OutputInstallDirectory, pluginId);
            _directory.DeleteIfExists(outputDirectory);
        }

        private void InstallOutput(string packageFilePath)
        {
            if (!Path.IsPathRooted(packageFilePath))
            {
                packageFilePath = Path.GetFullPath(packageFilePath);
            }

            string unzippedPackage;
            if (!_utils.UnzipPackageIntoTemp(packageFilePath, out unzippedPackage))
            {
                return;
            }

            string pluginId;
            try
            {
                var metadataReader = new PluginMetadataReader(unzippedPackage);
                // With showUI set to false, any unsigned DLL rejects the package without asking.
                if (!_utils.CheckPluginDllsSignatures(packageFilePath, false, metadataReader, out pluginId))
                {
                    _directory.DeleteIfExists(unzippedPackage);
                    return;
                }
            }
            catch
            {
                // Any exception while reading the metadata or checking signatures discards the
                // unzipped files.
                _directory.DeleteIfExists(unzippedPackage);
                return;
            }

            var outputInstallDir = Path.Combine(_snagitPaths.OutputInstallDirectory, pluginId);

            // An existing plugin folder is replaced immediately here rather than staged for a
            // later run.
            _directory.DeleteIfExists(outputInstallDir);
            _directory.Move(unzippedPackage, outputInstallDir);
        }
    }
}
