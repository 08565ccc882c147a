/*
 * Runs one pass of a product updater. A named mutex lets only one process proceed. ParseArgs then
 * reads the first argument and sets static fields that pick one of three paths in Main. The first
 * is a version query whose answer is the exit code. The second is a maintenance verb (add, remove,
 * reseterrors, createlogsource, the task verbs) that does its work inside ParseArgs and ends the
 * process with 0. The third is an update run: GetListOfProjectsToBeUpdated fills
 * _productsToBeChecked, CheckForUpdatesIfDueAndInstall drives each entry through StateManager, and
 * Main disposes the pairs afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Threading;
using ValneRa.StateClasses;
using TorroTroUtilities;

namespace ValneRa
{
    class Program
    {
        #region structHelpers

        /// <summary>
        /// Holds one product's settings and update view models, so StateManager receives them
        /// together and Main can dispose them together.
        /// </summary>
        private struct ProductSettingAndUpdate
        {
            public ProductSettingViewModel settings;
            public ProductUpdateViewModel update;
        }
        #endregion
        #region ClassDeclarations

        private const string InternalUpdaterName = "ObsaDex Updater";
        /// <summary>
        /// The mutex is created with initiallyOwned true, so the first process holds it already and
        /// its zero-timeout WaitOne in Main succeeds. A second process that opens the same name
        /// fails that wait at once.
        /// </summary>
        private static readonly Mutex SingleAppInstance = new Mutex(true, "{2F6F2976-0521-4978-8009-F7B09733C2E2}");
        /// <summary>
        /// Set only by the default ParseArgs branch, when the third argument equals "install"
        /// ignoring case; it is passed to StateManager for every product in the run.
        /// </summary>
        static bool _forceInstallOfProduct = false;
        private static List<ProductSettingAndUpdate> _productsToBeChecked;
        private static string _projectToUpdate;
        private static string _versionToUpdate;
        /// <summary>
        /// These two query flags are checked by Main before any product list is built; ParseArgs
        /// sets at most one of them.
        /// </summary>
        private static bool _checkingForNewVersion = false;
        private static bool _checkingForSameMajor = false ;
        private static string _productNameToCheck;
        private static string _productVersionToCheck;
        #endregion

        #region Functions
        [STAThread]
        static int Main(string[] args)
        {
            Logging.Info("Begin Execution");
            if (!SingleAppInstance.WaitOne(TimeSpan.Zero, true))
            {               
                Logging.Info("Not the first instance, so exiting...");
                return 0;
            }

            try
            {
                if (!ParseArgs(args))
                {
                    Logging.Warning("Parsing arguments returned false, so exiting...");
                    return 0;
                }

                if (_checkingForNewVersion)
                {
                    // Exit code 0 means nothing to report, including when the installed or server
                    // version string fails to parse.
                    GetUpdateVersionInfo(out var installedVersion, out var alreadyFoundVersion, out var nextVersion);
                    if (installedVersion == null || nextVersion == null)
                    {
                        return 0;
                    }

                    if (alreadyFoundVersion != null
                        && ((installedVersion.Major != alreadyFoundVersion.Major && alreadyFoundVersion.Major == nextVersion.Major)
                            || (alreadyFoundVersion.Major == nextVersion.Major && alreadyFoundVersion.Minor == nextVersion.Minor && alreadyFoundVersion.Build == nextVersion.Build)))
                    {
                        return 0;
                    }

                    return 1;
                }

                if (_checkingForSameMajor)
                {
                    GetUpdateVersionInfo(out var installedVersion, out var alreadyFoundVersion, out var nextVersion);
                    if (installedVersion != null && alreadyFoundVersion != null && nextVersion != null
                        && installedVersion.Major != alreadyFoundVersion.Major && alreadyFoundVersion.Major == nextVersion.Major)
                    {
                        return 1;
                    }

                    return 0;
                }


                _productsToBeChecked = new List<ProductSettingAndUpdate>();
                GetListOfProjectsToBeUpdated();

                CheckForUpdatesIfDueAndInstall();

                foreach (var currentProduct in _productsToBeChecked)
                {
                    currentProduct.settings.Dispose();
                    currentProduct.update.Dispose();
                }

            }
            catch (Exception e)
            {
                // Any exception from the query or update paths is written to the event log and
                // ends with exit code 0 instead of propagating.
                EventLogHelper.WriteTypeEntry(e, System.Diagnostics.EventLogEntryType.Error);
                return 0;
            }
            return 1;
        }
        /// <summary>
        /// Uses the name and version from the query arguments. It loads that product's settings,
        /// asks the update server through CheckingState.GetUpdate, and reads NextVersion from the
        /// stored update record. Each out value is null when its string does not parse, as with the
        /// empty NextVersion left by DoneWithTodaysRunClearInfoFromWebService.
        /// </summary>
        private static void GetUpdateVersionInfo(out Version installedVersion, out Version alreadyFoundVersion, out Version nextVersion)
        {
            nextVersion = null;
            installedVersion = alreadyFoundVersion = null;

            using (var curProductSetting = new ProductSettingViewModel(new KeyValuePair<string, string>(_productNameToCheck, _productVersionToCheck)))
            {
                // Settings are loaded before GetUpdate so the server query uses the stored values,
                // not the defaults.
                curProductSetting.ReadFromSettingsFile();

                var updateData = CheckingState.GetUpdate(curProductSetting);

                using (var curProductUpdate = new ProductUpdateViewModel(new KeyValuePair<string, string>(_productNameToCheck, _productVersionToCheck)))
                {
                    curProductUpdate.ReadFromSettingsFile();

                    if (!Version.TryParse(_productVersionToCheck, out installedVersion))
                    {
                        installedVersion = null;
                    }

                    if (!Version.TryParse(curProductUpdate.NextVersion, out alreadyFoundVersion))
                    {
                        alreadyFoundVersion = null;
                    }

                    if (!Version.TryParse(updateData.NextVersion, out nextVersion))
                    {
                        nextVersion = null;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true only when Main should go on to a query or an update run. The maintenance
        /// verbs do their work here and return false, so Main exits with 0. Verbs that take a
        /// product read its name from args[1] and its version from args[2].
        /// </summary>
        private static bool ParseArgs(IList<string> args)
		{
			if (args == null || args.Count == 0)
				return false;

            bool isVersionAlreadyInstalled = false;
		    switch (args[0].ToLower())
		    {
                case "checkfornewversion": // there is a Major.Minor.Build.Revision version available for the currently installed version of the product.
                    _checkingForNewVersion = true;
                    _productNameToCheck = args[1];
                    _productVersionToCheck = args[2];
                    return true;

                case "checkforsamemajor": //there is a Major.Minor.Build.Revision version of a different Major version available (A beta or patched Version)
                    _checkingForSameMajor = true;
                    _productNameToCheck = args[1];
                    _productVersionToCheck = args[2];
                    return true;

                case "createlogsource":
                    try
                    {
                        if (!EventLog.SourceExists(InternalUpdaterName))
                        {
                            EventLog.CreateEventSource(InternalUpdaterName, "Application");
                        }
                    }
                    catch (SecurityException)
                    {
                        return false;
                    }
					// The log source is only ensured here, and false is returned whether or not
					// creation was allowed, so no update run follows.
					return false;

				// Adding a product also makes sure the updater's own entry exists. Adding the
				// updater's own name only does the latter.
				case "add":
					var productToAdd = new KeyValuePair<string, string>(args[1], args[2]);
					if (productToAdd.Key == InternalUpdaterName)
						AddUpdaterSettingsIfNotConfigured();
                    else
					{
                        if (!SettingFileHelper.IsProductConfigured(productToAdd))
                            SettingFileHelper.CreateDefaultSettingsForProduct(productToAdd);

                        AddUpdaterSettingsIfNotConfigured();
                    }
					return false;
				case "remove":
					var productToRemove = new KeyValuePair<string, string>(args[1], args[2]);
					if (SettingFileHelper.IsProductConfigured(productToRemove))
						SettingFileHelper.RemoveSettingsForProduct(productToRemove);

                    // The updater's own entry is dropped only when another product is removed and
                    // at most one configured product is left.
                    if (productToRemove.Key != InternalUpdaterName)
					    RemoveUpdaterSettingsIfLastConfigured();
					return false;

				case "addtask":
					return false;
				case "removetask":
					ScheduledTasks.DeleteScheduledTaskForUpdater();
					return false;
				case "all":
					// Read by GetListOfProjectsToBeUpdated, which compares it to "All" ignoring
					// case.
					_projectToUpdate = "All";
					_versionToUpdate = string.Empty;
					return true;
                
                case "reseterrors":
                    var productToReset = new KeyValuePair<string, string>(args[1], args[2]);

                    // Clears the stored message and status and saves them; no update run follows.
                    using (var productUpdateModel = new ProductUpdateViewModel(productToReset))
                    {
                        productUpdateModel.Message = string.Empty;
                        productUpdateModel.CurrentStatus = StatusValue.Default;
                        productUpdateModel.SaveToSettingsFile();
                    }
                    return false;

				default:
					var allAvailableVersions = SettingFileHelper.GetAllCurrentVersionsInstalledOfProduct(args[0]);
					foreach (var version in allAvailableVersions)
					{
						if (version != args[1]) continue;
						isVersionAlreadyInstalled = true;
						break;
					}
					if (!isVersionAlreadyInstalled)
						return false;

					_projectToUpdate = args[0];
					_versionToUpdate = args[1];

					if (args.Count >= 3)
					{
						_forceInstallOfProduct = string.Compare(args[2], "install", StringComparison.OrdinalIgnoreCase) == 0;
						Logging.Info("Detected install flag with input parameters.");
					}

					return true;
			}
		}
		private static void AddUpdaterSettingsIfNotConfigured()
		{
			// The updater's entry is keyed by this assembly's version, so an entry for another
			// updater version does not count as configured.
			var currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			var updaterToAdd = new KeyValuePair<string, string>(InternalUpdaterName, currentVersion);

			if (!SettingFileHelper.IsProductConfigured(updaterToAdd))
				SettingFileHelper.CreateInitialSettingsForUpdater();
		}

		private static void RemoveUpdaterSettingsIfLastConfigured()
		{
			var currentVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
			var updaterToRemove = new KeyValuePair<string, string>(InternalUpdaterName, currentVersion);

			// NumberOfConfiguredProducts is read before removal, so a count of 1 at that point
			// means only this entry remains configured.
			if (SettingFileHelper.IsProductConfigured(updaterToRemove) && SettingFileHelper.NumberOfConfiguredProducts <= 1)
				SettingFileHelper.RemoveSettingsForProduct(updaterToRemove);
		}

		private static void CheckForUpdatesIfDueAndInstall()
		{
            foreach (var currentProduct in _productsToBeChecked)
            {
                
                // The message is cleared first so the "Done" check below reflects only what the
                // states set during this run.
                currentProduct.update.Message = string.Empty;

                StateManager.IterateThroughTheStates(currentProduct.settings, currentProduct.update, _forceInstallOfProduct);
                if (currentProduct.update.Message == "Done")
                {
                    // NextRun is assigned before the helper's SaveToSettingsFile call, so the next
                    // due time of one day from now goes out with that save.
                    currentProduct.update.NextRun = DateTime.Now.AddDays(1);
                    DoneWithTodaysRunClearInfoFromWebService(currentProduct.update);
                }
            }
		}

        /// <summary>
        /// Empties the server-supplied download, hash and version fields and saves them. A later
        /// GetUpdateVersionInfo therefore reads no stored NextVersion.
        /// </summary>
        private static void DoneWithTodaysRunClearInfoFromWebService(ProductUpdateViewModel product)
        {
            product.FileHashCode = string.Empty;
            product.NextVersion  = string.Empty;
            product.InfoUrl = null;
            product.DownloadUrl = null;
            product.LocalFilePath = string.Empty;
            product.SaveToSettingsFile();
        }

		private static void GetListOfProjectsToBeUpdated()
		{
			
			// For "All", a product is kept when it is not manual-mode-only, its NextRun is in the
			// past, and its message is not "Installed" (the updater itself is kept even when
			// installed). Example: a product with message "Installed" and NextRun yesterday is
			// skipped, while the updater in the same state is kept. Skipped products are disposed
			// here because only listed pairs are disposed by Main.
			if (string.Compare(_projectToUpdate, "All", StringComparison.OrdinalIgnoreCase) == 0)
			{
				var allUpdatableProducts = SettingFileHelper.GetListOfProductsToCheck();
				foreach (DictionaryEntry currentProduct in allUpdatableProducts)
				{
					var currentProductSettings = new ProductSettingViewModel(new KeyValuePair<string, string>(currentProduct.Key as string, currentProduct.Value as string));
                    var currentProductUpdate = new ProductUpdateViewModel(new KeyValuePair<string, string>(currentProduct.Key as string, currentProduct.Value as string));

				    if (!currentProductSettings.ManualModeOnly)
				    {
				        if ((currentProductUpdate.Message != "Installed" || currentProductSettings.ProductName == InternalUpdaterName) && currentProductUpdate.NextRun < DateTime.Now)
				        {
				            _productsToBeChecked.Add(new ProductSettingAndUpdate {settings = currentProductSettings, update = currentProductUpdate});
				        }
				        else
				        {
				            Logging.Info(String.Format(CultureInfo.InvariantCulture, "Skipping Product {0} because... ready to install = {1} or already installed = {2} or next run {3} >= now {4}", currentProductSettings.ProductName, currentProductUpdate.Message == "Ready To Install" ? "yes" : "no", currentProductUpdate.Message == "Installed" ? "yes" : "no", currentProductUpdate.NextRun.ToString(CultureInfo.InvariantCulture), DateTime.Now.ToString(CultureInfo.InvariantCulture)));
				            currentProductSettings.Dispose();
				            currentProductUpdate.Dispose();
				        }
				    }
				    else
				    {
				        Logging.Info(String.Format(CultureInfo.InvariantCulture, "Skipping product {0} because it is set to manual mode checking only!!", currentProductSettings.ProductName));
				        currentProductSettings.Dispose();
				        currentProductUpdate.Dispose();
				    }
				}
			}
			else
			{
                // A single product named on the command line is added without the manual-mode or
                // NextRun checks.
                _productsToBeChecked.Add(new ProductSettingAndUpdate { settings = new ProductSettingViewModel(new KeyValuePair<string, string>(_projectToUpdate, _versionToUpdate)), update = new ProductUpdateViewModel(new KeyValuePair<string, string>(_projectToUpdate, _versionToUpdate))});
			}
		}
		#endregion
	}
}
