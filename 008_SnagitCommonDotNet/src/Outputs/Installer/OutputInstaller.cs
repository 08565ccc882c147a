/*
 * Installs, defers and removes plugin output packages. InstallOutput accepts only files with the
 * package extension and queues them, and a single worker thread takes them off the queue in order.
 * For each one it unzips the package into temp and checks its metadata and DLL signatures. It then
 * either moves the package straight into the install directory and loads it, or, when a folder for
 * that plugin id already exists, stages it under the pending-install folder with a marker file.
 * DoPendingOutputOperations later applies the pending.delete and pending.install markers, and
 * _queueLock guards both the queue and the worker thread field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Threading;
using SnagitCommonDotNet.Outputs.Dialogs;
using SnagitCommonDotNet.Outputs.Resolver;
using SnagitCommonDotNet.Outputs.Utilities;
using SnagitCommonDotNet.Resources;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.MessageBoxes;
using SnagitCommonDotNet.Utilities.Wrappers;
using ObsaDex.ExtensibilityFramework;
using ObsaDex.ExtensibilityFramework.Plugins.Output;
using Unity.Interception.Utilities;

namespace SnagitCommonDotNet.Outputs.Installer
{
    internal class OutputInstaller : IOutputInstaller, IOutputInstallerInterop
    {
        /// <summary>
        /// Raised on the worker thread after each queued package has been processed, whether or not
        /// its install succeeded, because DoOutputInstallation returns early on failure and the
        /// event still fires.
        /// </summary>
        public event EventHandler InstallationComplete;

        //markers are used to see if outputs are pending delete/install
        private const string PendingDeleteMarker = "pending.delete";
        private const string PendingInstallMarker = "pending.install";

        /// <summary>
        /// Only files with this extension, compared case-insensitively, are queued;
        /// SilentOutputInstaller also builds its search pattern from it.
        /// </summary>
        public const string PackageExtension = ".tscplugin";
        /// <summary>
        /// Staging folder inside the output install directory; DoPendingInstallOperations deletes
        /// it once the staged packages have been moved out.
        /// </summary>
        public const string PendingInstallDirectoryName = "PendingInstall";

        private readonly object _queueLock = new object();
        /// <summary>
        /// First-in, first-out list of pending installs, read and changed only under _queueLock;
        /// PromptToRestartSnagit also rewrites ShowUI on entries that are still waiting.
        /// </summary>
        private readonly Queue<OutputInstallParameters> _queuedOutputs = new Queue<OutputInstallParameters>();

        private readonly string _pendingInstallDirectory;
        private readonly IOutputController _controller;
        private readonly IThreadSafeFeatureProvider _featureProvider;
        private readonly IParentWindowWrapper _parentWindowWrapper;
        private readonly IDirectory _directory;
        private readonly ISnagitPaths _snagitPaths;
        private readonly IMessageBoxFactory _messageBoxFactory;
        private readonly IObsaDexOutputUtils _outputUtils;
        private readonly OutputInstallerUtils _utils;

        /// <summary>
        /// Worker that drains _queuedOutputs; when it is null or no longer alive, a new one has to
        /// be started. Guarded by _queueLock.
        /// </summary>
        private Thread _installationThread;

        public OutputInstaller(IOutputController controller, IThreadSafeFeatureProvider featureProvider, IParentWindowWrapper parentWindowWrapper, IDirectory directory, ISnagitPaths snagitPaths, IMessageBoxFactory messageBoxFactory, IObsaDexOutputUtils outputUtils)
        {
            _controller = controller;
            _featureProvider = featureProvider;
            _parentWindowWrapper = parentWindowWrapper;
            _directory = directory;
            _snagitPaths = snagitPaths;
            _messageBoxFactory = messageBoxFactory;
            _outputUtils = outputUtils;

            _utils = new OutputInstallerUtils(_messageBoxFactory, _directory);
            _pendingInstallDirectory = Path.Combine(_snagitPaths.OutputInstallDirectory, PendingInstallDirectoryName);
        }

        public void InstallOutput(string packageFilePath, bool showUI)
        {
            // For example, C:\a\b.TSCPLUGIN is queued, while b.zip is not and only shows the
            // old-plugin message when UI is allowed.
            if (string.Equals(Path.GetExtension(packageFilePath), PackageExtension, StringComparison.OrdinalIgnoreCase))
            {
                // User-requested installs never force an overwrite, so an existing plugin folder
                // always leads to a deferred install.
                QueueOutputInstallation(packageFilePath, false, showUI);
            }
            else if (showUI)
            {
                _messageBoxFactory.ShowMessageBox(MessageBoxType.OldPlugin);
            }
        }

        /// <summary>
        /// Adds outputs to the queue so they can be installed in a specified order, regardless of how long it takes to install each package
        /// </summary>
        private void QueueOutputInstallation(string packageFilePath, bool forceInstallOverExisting, bool showUI)
        {
            lock(_queueLock)
            {
                _queuedOutputs.Enqueue(new OutputInstallParameters(packageFilePath, forceInstallOverExisting, showUI));

                // Under the lock, so a worker that has just found the queue empty has already let
                // go of the field.
                if (_installationThread == null || !_installationThread.IsAlive)
                {
                    // A worker exits as soon as it finds the queue empty, so a later enqueue has
                    // to start a fresh thread here.
                    _installationThread = new Thread(InstallQueuedOutputs);
                    _installationThread.Start();
                }
            }
        }

        private void InstallQueuedOutputs()
        {
            while(true)
            {
                OutputInstallParameters outputInfo;
                lock(_queueLock)
                {
                    if(_queuedOutputs.Any())
                    {
                        outputInfo = _queuedOutputs.Dequeue();
                    }
                    else
                    {
                        _installationThread = null;
                        break;
                    }
                }
                if(outputInfo != null)
                {
                    // Installs run one at a time on this thread, so packages finish in the order
                    // they were queued.
                    DoOutputInstallation(outputInfo.FilePath, outputInfo.OverwriteExisting, outputInfo.ShowUI);
                    InstallationComplete?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        private void DoOutputInstallation(string packageFilePath, bool forceInstallOverExisting, bool showUI)
        {
            // A relative path is resolved against the current directory before unzipping.
            if (!Path.IsPathRooted(packageFilePath))
            {
                packageFilePath = Path.GetFullPath(packageFilePath);
            }

            string unzippedPackage;
            // An unzip failure ends the install with no message, even when showUI is set.
            if (!_utils.UnzipPackageIntoTemp(packageFilePath, out unzippedPackage))
            {
                return;
            }

            string pluginId;
            try
            {
                var metadataReader = new PluginMetadataReader(unzippedPackage);
                // False means an unsigned DLL was found and either UI is off or the user declined,
                // so the unzipped package is thrown away.
                if (!_utils.CheckPluginDllsSignatures(packageFilePath, showUI, metadataReader, out pluginId))
                {
                    _directory.DeleteIfExists(unzippedPackage);
                    return;
                }
            }
            catch (InvalidPluginException)
            {
                _directory.DeleteIfExists(unzippedPackage);

                if (showUI)
                {
                    _messageBoxFactory.ShowMessageBox(MessageBoxType.InvalidPlugin);
                }

                return;
            }
            catch (IncompatiblePluginException e)
            {
                _directory.DeleteIfExists(unzippedPackage);

                if (showUI)
                {
                    _messageBoxFactory.ShowMessageBox(e.PluginIsNewer
                        ? MessageBoxType.NewPlugin
                        : MessageBoxType.OldPlugin);
                }

                return;
            }

            // The plugin id from the package metadata names the install folder, so reinstalling
            // the same id collides with the existing folder.
            var outputInstallDir = Path.Combine(_snagitPaths.OutputInstallDirectory, pluginId);
            if (_directory.Exists(outputInstallDir))
            {
                // Only a forced install replaces the existing folder in place; otherwise that
                // folder is kept and the new package is staged for later.
                if (forceInstallOverExisting)
                {
                    _directory.DeleteIfExists(outputInstallDir);
                    InstallOutputNow(unzippedPackage, pluginId, outputInstallDir, showUI);
                }
                else
                {
                    InstallOutputOnNextRun(unzippedPackage, pluginId, outputInstallDir, showUI);
                }
            }
            else
            {
                InstallOutputNow(unzippedPackage, pluginId, outputInstallDir, showUI);
            }
        }

        private void InstallOutputOnNextRun(string unzippedPackage, string pluginId, string oldOutputInstallDir, bool showUI)
        {
            // Example: pluginId abc is staged into <OutputInstallDirectory>\PendingInstall\abc,
            // and any earlier staged copy with the same id is replaced.
            var pendingInstallLocation = Path.Combine(_pendingInstallDirectory, pluginId);
            // The three steps short-circuit: if any of them reports false, nothing is marked and
            // only the permissions error is shown.
            if (_directory.CreateDirectoryIfItDoesntExist(_pendingInstallDirectory) &&
                _directory.DeleteIfExists(pendingInstallLocation) &&
                _directory.Move(unzippedPackage, pendingInstallLocation))
            {
                // DoPendingInstallOperations looks for this marker; a staged folder without it is
                // not moved and is deleted along with the staging folder.
                File.Create(Path.Combine(pendingInstallLocation, PendingInstallMarker)).Close();

                //attempts to uninstall old output upon SnagitStart via an additionel pending.delete marker
                UninstallOutputOnNextRun(oldOutputInstallDir);

                if (showUI)
                {
                    PromptToRestartSnagit(pluginId);
                }
            }
            else if (showUI)
            {
                ShowInstallPermissionsError();
            }
        }

        private void PromptToRestartSnagit(string pluginId)
        {
            // Runs on the UI thread. The module is looked up by id among the loaded outputs, so
            // the dialog shows the currently loaded output with that id, or gets null if none is
            // loaded.
            UtilityMethods.CallOnUIThread(() =>
            {
                var module = _featureProvider.GetModules<ObsaDexOutput>().FirstOrDefault(x => x?.PluginId == pluginId);
                var outputIcon = _outputUtils.GetIconForOutput(module);

                var dialog = new OutputInstalledDialog(module, outputIcon, true);

                bool? installResult = dialog.ShowDialog(_parentWindowWrapper.Handle);
                // When the user accepts, the rest of the queue is drained right here before the
                // controller is asked to restart.
                if (installResult == true)
                {
                    lock (_queueLock)
                    {
                        // Turning off UI for the entries still waiting keeps that drain from
                        // opening more prompts.
                        _queuedOutputs.ForEach(x => x.ShowUI = false);
                    }
                    InstallQueuedOutputs();
                    _controller.TryToRestartSnagit();
                }
            });
        }

        private void InstallOutputNow(string unzippedPackage, string pluginId, string outputInstallDir, bool showUI)
        {
            if (_directory.Move(unzippedPackage, outputInstallDir))
            {
                if (showUI)
                {
                    _featureProvider.ModulesAdded += OnModulesAdded; //prompt the user once the module is finished being loaded
                }

                //install output and start using it
                _featureProvider.ResolveFeaturesInDirectoryAsync(outputInstallDir);
                // The async load is not awaited, so the controller may be notified before the
                // output's modules have been resolved.
                _controller.NotifyOutputInstalled(pluginId);
            }
            else if (showUI)
            {
                ShowInstallPermissionsError();
            }
        }

        /// <summary>
        /// Loads an already installed output by id from its folder under the install directory,
        /// with no checks or dialogs.
        /// </summary>
        public void LoadInstalledOutput(string pluginId)
        {
            var outputDirectory = Path.Combine(_snagitPaths.OutputInstallDirectory, pluginId);
            _featureProvider.ResolveFeaturesInDirectoryAsync(outputDirectory);
        }

        /// <summary>
        /// Deletes run before installs, so when a plugin is replaced through
        /// InstallOutputOnNextRun, its old folder, marked pending.delete, is removed first and the
        /// staged copy then takes its place.
        /// </summary>
        public void DoPendingOutputOperations()
        {
            try
            {
                DoPendingDeleteOperations();
                DoPendingInstallOperations();
            }
            //files/directories might be deleted externally at random, 
            //so we catch cases of file/directory not found
            catch (IOException) { }
            catch (UnauthorizedAccessException) { }
        }

        public bool UninstallOutput(string pluginId)
        {
            // Looks the output up among the enabled loaded modules; an id with no loaded module
            // skips the dialog and has its folder deleted at once.
            var output = _featureProvider.GetModules<ObsaDexOutput>()?.FirstOrDefault(x => x.PluginId == pluginId);

            var outputInstallDir = Path.Combine(_snagitPaths.OutputInstallDirectory, pluginId);

            if (output != null)
            {
                var uninstallDialog = new UninstallOutputDialog(output.Name);
                uninstallDialog.ShowDialog();

                // Both uninstall choices only leave a pending.delete marker; the folder itself is
                // removed by DoPendingDeleteOperations on a later call.
                switch (uninstallDialog.Result)
                {
                    case UninstallOutputDialogResult.UninstallAndRestart:
                        UninstallOutputOnNextRun(outputInstallDir);
                        _controller.TryToRestartSnagit();
                        return true;
                    case UninstallOutputDialogResult.Uninstall:
                        UninstallOutputOnNextRun(outputInstallDir);
                        return true;
                    // Cancel, or any other result, leaves the output installed and returns false.
                    case UninstallOutputDialogResult.Cancel:
                    default:
                        return false;
                }
            }

            _directory.DeleteIfExists(outputInstallDir);
            return true;
        }

        public void ShowInstallPermissionsError()
        {
            _messageBoxFactory.ShowMessageBox(MessageBoxType.NoPermissionToInstallPlugin);
        }

        private static void UninstallOutputOnNextRun(string outputDir)
        {
            // The empty marker file is the only record of the pending delete; its presence alone
            // causes the whole folder to be removed.
            File.Create(Path.Combine(outputDir, PendingDeleteMarker)).Close();
        }

        private void DoPendingDeleteOperations()
        {
            // Scans only the direct subfolders of the install directory, and any folder holding a
            // pending.delete file is removed recursively.
            var dirInfo = new DirectoryInfo(_snagitPaths.OutputInstallDirectory);
            var directories = dirInfo.GetDirectories();
            foreach (var outputDir in directories)
            {
                if (outputDir != null && outputDir.GetFiles(PendingDeleteMarker).Any())
                {
                    outputDir.Delete(true);
                }
            }
        }


        private void DoPendingInstallOperations()
        {
            // No staging folder means nothing was deferred.
            if (!_directory.Exists(_pendingInstallDirectory))
            {
                return;
            }

            var pendingInstallDirInfo = new DirectoryInfo(_pendingInstallDirectory);
            var directories = pendingInstallDirInfo.GetDirectories();
            foreach (var outputDir in directories)
            {
                if (outputDir != null)
                {
                    var pendingInstallMarkers = outputDir.GetFiles(PendingInstallMarker);
                    if (pendingInstallMarkers.Any())
                    {
                        // The markers are deleted before the move so the installed folder no
                        // longer carries them.
                        pendingInstallMarkers.ForEach(x => x.Delete());
                        var location = Path.Combine(_snagitPaths.OutputInstallDirectory, outputDir.Name);
                        // Any existing copy at the destination is removed first, because
                        // DirectoryInfo.MoveTo throws when the target already exists.
                        _directory.DeleteIfExists(location);
                        outputDir.MoveTo(location);
                    }
                }
            }

            // The whole staging folder is then removed, including staged folders that had no
            // marker.
            pendingInstallDirInfo.Delete(true);
        }

        /// <summary>
        /// Subscribed only for installs with UI. It unsubscribes after the first event with
        /// non-null args, whether or not that event carries an output, so each subscription leads
        /// to at most one dialog.
        /// </summary>
        private void OnModulesAdded(object sender, ModulesAddedEventArgs args)
        {
            if (args == null) { return; }

            // Only the first output module in the batch is shown.
            var output = args.Modules.OfType<ObsaDexOutput>().FirstOrDefault();
            if (output == null)
            {
                _featureProvider.ModulesAdded -= OnModulesAdded;
                return;
            }

            UtilityMethods.CallOnUIThread(() =>
            {
                var outputIcon = _outputUtils.GetIconForOutput(output);

                var dialog = new OutputInstalledDialog(output, outputIcon, false);

                dialog.ShowDialog(_parentWindowWrapper.Handle);
            });

            _featureProvider.ModulesAdded -= OnModulesAdded;
        }

        /// <summary>
        /// One install request; ShowUI stays settable so that waiting entries can be silenced.
        /// </summary>
        private class OutputInstallParameters
        {
            public string FilePath { get; }
            public bool OverwriteExisting { get; }
            public bool ShowUI { get; set; }

            public OutputInstallParameters(string filePath, bool overwriteExisting, bool showUI)
            {
                FilePath = filePath;
                OverwriteExisting = overwriteExisting;
                ShowUI = showUI;
            }
        }
    }
}
