/*
 * Checks an online manifest for newer versions of installed outputs and installs an update package
 * for one output on request. CheckForOutputUpdatesAsync must run first, because it fills the
 * per-plugin package URLs that UpdateOutputAsync needs. UpdateOutputAsync downloads the package
 * and passes it to the installer, which reports success through its InstallationComplete event.
 * Any failure on that path shows a plugin update error and puts the output back to Available.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SnagitCommonDotNet.Outputs.Installer;
using SnagitCommonDotNet.Registry;
using SnagitCommonDotNet.Outputs.Utilities;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.MessageBoxes;

namespace SnagitCommonDotNet.Outputs.Updater
{
    internal sealed class OutputUpdater : IOutputUpdater
    {
        private readonly IOutputInstaller _outputInstaller;
        private readonly IRegistryConfig _registry;
        private readonly IAppUtilsController _appUtils;
        private readonly IOutputDownloader _downloader;
        private readonly IMessageBoxFactory _messageBoxFactory;
        private readonly IObsaDexOutputUtils _outputUtils;

        /// <summary>
        /// Maps plugin ID to package URL. It is filled only by UpdateOutputUpdateInfo, so an output
        /// missing from the last manifest has no entry and cannot be updated.
        /// </summary>
        Dictionary<string, string> _latestPackageFileLocations = new Dictionary<string, string>();

        public OutputUpdater(
            IOutputInstaller outputInstaller,
            IRegistryConfig registry,
            IAppUtilsController appUtils,
            IOutputDownloader downloader,
            IMessageBoxFactory messageBoxFactory,
            IObsaDexOutputUtils outputUtils)
        {
            _outputInstaller = outputInstaller;
            _registry = registry;
            _appUtils = appUtils;
            _downloader = downloader;
            _messageBoxFactory = messageBoxFactory;
            _outputUtils = outputUtils;
        }

        public async Task CheckForOutputUpdatesAsync(IEnumerable<IOutputUpdateInfo> outputs)
        {
            UpdateOutputUpdateInfo(await _downloader.DownloadOutputManifestXmlAsync(), outputs.ToList());
        }

        public async Task UpdateOutputAsync(IOutputUpdateInfo output)
        {
            // When updates are not allowed, the method returns quietly, with no message and no
            // state change.
            if (!CanUpdateOutputs())
            {
                return;
            }

            if (_latestPackageFileLocations.ContainsKey(output.PluginId))
            {
                try
                {
                    output.CurrentUpdateState = UpdateState.InProgress;
                    string packageFileLocation = _latestPackageFileLocations[output.PluginId];
                    var packageFile = await _downloader.DownloadOutputPackageAsync(packageFileLocation);
                    if (!string.IsNullOrEmpty(packageFile))
                    {
                        // The handler is declared before it is assigned so the lambda can
                        // unsubscribe itself after the first completion and then delete the
                        // temporary package.
                        EventHandler onComplete = null;
                        onComplete = (s, a) => 
                        {
                            output.CurrentUpdateState = UpdateState.PendingRestart;
                            _outputInstaller.InstallationComplete -= onComplete;
                            if (System.IO.File.Exists(packageFile))
                            {
                                System.IO.File.Delete(packageFile);
                            }
                        };
                        _outputInstaller.InstallationComplete += onComplete;

                        try
                        {
                            _outputInstaller.InstallOutput(packageFile, false);
                        }
                        catch
                        {
                            // If InstallOutput throws, the handler is removed and the package
                            // deleted before rethrowing. The outer empty catch then swallows the
                            // exception and falls through to the error message.
                            _outputInstaller.InstallationComplete -= onComplete;
                            System.IO.File.Delete(packageFile);
                            throw;
                        }
                        // Success returns here and skips the error below. The state becomes
                        // PendingRestart only once InstallationComplete fires.
                        return;
                    }
                }
                catch { }
            }

            _messageBoxFactory.ShowMessageBox(MessageBoxType.PluginUpdateError, false);
            output.CurrentUpdateState = UpdateState.Available;
        }

        public bool CanUpdateOutputs()
        {
            // Updates need the registry flag that allows the output manager, and a build without
            // an active beta.
            bool isOutputManagerAllowed = _registry.GetValue(BoolItem.AllowOutputManager);
            bool isBeta = _appUtils.IsBetaActive();
            return isOutputManagerAllowed && !isBeta;
        }

        private void UpdateOutputUpdateInfo(string manifest, IReadOnlyCollection<IOutputUpdateInfo> outputs)
        {
            OutputManifestParser manifestParser;
            try
            {
                manifestParser = new OutputManifestParser(manifest);
            }
            catch (System.Xml.XmlException)
            {
                // A manifest that cannot be parsed, such as the empty string returned after a
                // failed download, leaves every output's state unchanged.
                return;
            }

            foreach (var entry in manifestParser.GetManifestEntries())
            {
                bool pluginIsNewer;

                // Incompatible entries are skipped, so an output whose manifest entry is
                // incompatible keeps its previous state and gets no package URL.
                if (!_outputUtils.SnagitCanUseThisArchitectureVersion(entry.ArchitectureVersion, out pluginIsNewer))
                {
                    continue;
                }

                var output = outputs.FirstOrDefault(x => x?.PluginId == entry.Id);
                if (output != null)
                {
                    output.LatestAvailableVersion = entry.Version;
                    // Example: installed 2.1 against manifest 2.3 gives Available. Installed 2.3
                    // against 2.3, or against 2.2, gives NotAvailable.
                    output.CurrentUpdateState = output.CurrentVersion < output.LatestAvailableVersion ? UpdateState.Available : UpdateState.NotAvailable;
                    _latestPackageFileLocations[entry.Id] = entry.PackageUrl;
                }
            }
        }
    }
}
