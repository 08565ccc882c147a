using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using ValneRa.Server;
using TorroTroUtilities;

namespace ValneRa.StateClasses
{
	/// <summary>
	/// First state: asks the update server for this product and stores links, hash and next version
	/// in the update settings.
	/// </summary>
	class CheckingState : State
	{
        #region Functions

        protected override void DoWork()
		{
			Logging.Info("CheckingState.DoWork");
			// Status is saved before the server call, so a failed call leaves CheckingForUpdates
			// followed by Error.
			UpdateSettingsFile(StatusValue.CheckingForUpdates);

            UpdateData updateData;
			try
			{
				updateData = GetUpdate(ProductSetting);
			}
			catch (UpdateException updateException)
			{
				UpdateSettingsFile(StatusValue.Error, updateException.Message);
				return;
			}

			//if nothing is found next run should be 1 day from now.
			//if anything is found after the install next run should be reset to 1 day from now.

			if (updateData == null || (updateData.DownloadLink == null && updateData.InfoLink == null && updateData.FileHashCode == null && updateData.NextVersion == null))
			{
				// The final "Done" message is what Program tests to push NextRun one day ahead.
				UpdateSettingsFile(StatusValue.NoUpdatesFound);
			    Thread.Sleep(100);
                UpdateSettingsFile(StatusValue.Default, "Done");
				return;
			}

			// Blank or whitespace links are ignored. A download path ending in /files/setup.msi
			// gives the local file setup.msi in the installer folder.
			if (updateData.DownloadLink != null && !string.IsNullOrEmpty(updateData.DownloadLink.Trim()))
			{
				ProductUpdate.DownloadUrl = new Uri(updateData.DownloadLink);
				var fileName = Path.GetFileName(ProductUpdate.DownloadUrl.LocalPath);
				if (fileName != null)
					ProductUpdate.LocalFilePath = Path.Combine(GetInstallerDownloadFolder(), fileName);
			}

			if (updateData.InfoLink != null && !string.IsNullOrEmpty(updateData.InfoLink.Trim()))
			{
				ProductUpdate.InfoUrl = new Uri(updateData.InfoLink);
			}

			ProductUpdate.FileHashCode = updateData.FileHashCode;
		    ProductUpdate.NextVersion = updateData.NextVersion;
            // Status stays NoUpdatesFound here. HandleComplete decides what follows from the
            // stored URLs.
            UpdateSettingsFile(StatusValue.NoUpdatesFound);
		}

	    /// <summary>
	    /// Also used by Program's version checks, outside the state flow.
	    /// </summary>
	    public static UpdateData GetUpdate(ProductSettingViewModel productSetting)
	    {
            var osVersionNumber = Environment.OSVersion.Version;
	        // Every major-5 system, including 5.2, is reported as 5.1 with the service pack in the
	        // build number.
	        if (osVersionNumber.Major == 5)
            {
                osVersionNumber = MakeXPVersionNumbersWorkLikeVistaAndSeven(); //need this for windows XP - just want to check if it is XP, not the bitness (before Visual Studio 2012 RC, it has be <= 5)
            }

	        var highestVersionOfDotNetFramework = GetHighestVersion(); // looking for the highest installed CLR - bitness doesn't matter (5.0, 4.2, 4.1, 4.0, 3.5, 3.0, 2.0, 1.1)
	        var updateData = UpdateServerFactory.GetUpdateServer().GetUpdates(productSetting, osVersionNumber, highestVersionOfDotNetFramework);
            return updateData;
	    }

        /// <summary>
        /// Example: "Service Pack 2" in the OS string gives 5.1.2602.0. No service pack gives
        /// 5.1.2600.0.
        /// </summary>
        private static Version MakeXPVersionNumbersWorkLikeVistaAndSeven()
        {
            var unmodifiedOsVersionNumber = Environment.OSVersion.ToString();
            Version xpVersion;
            if (unmodifiedOsVersionNumber.Contains("Service Pack 1"))
            {
                xpVersion = new Version(5, 1, 2601, 0);
            }
            else if (unmodifiedOsVersionNumber.Contains("Service Pack 2"))
            {
                xpVersion = new Version(5, 1, 2602, 0);
            }
            else if (unmodifiedOsVersionNumber.Contains("Service Pack 3"))
            {
                xpVersion = new Version(5, 1, 2603, 0);
            }
            else
            {
                xpVersion = new Version(5, 1, 2600, 0);
            }
            return xpVersion;
        }
		internal override void HandleComplete()
		{
			Logging.Info(String.Format(CultureInfo.InvariantCulture, "CheckingState.HandleComplete  DownloadUrl = {0}, NextVersionAlreadyInstalled = {1}, InfoUrl = {2}", ProductUpdate.DownloadUrl == null ? "null" : ProductUpdate.DownloadUrl.ToString(), ProductUpdate.NextVersionAlreadyInstalled() ? "true" : "false", ProductUpdate.InfoUrl == null ? "null" : ProductUpdate.InfoUrl.ToString()));    
			
			//This is a "marketing message" case. 
		    if (ProductUpdate.DownloadUrl == null && ProductUpdate.InfoUrl != null)
		    {
		        Logging.Info("CheckingState.HandleComplete - Updating settings file for marketing message.");
				UpdateSettingsFile(StatusValue.ReadyToInstall, "Ready To Install");
		        return;
		    }

		    Logging.Info("CheckingState.HandleComplete - letting base class handle all other cases.");
		    base.HandleComplete();
		}

	    private static Version GetHighestVersion()
	    {
	        // Stays 0.0 when the registry key is missing or no installed version is found.
	        Version highestVersion = new Version(0,0);
            foreach (var currentVersion in InstalledDotNetVersions())
	        {
	            if (currentVersion > highestVersion)
	            {
	                highestVersion = currentVersion;
	            }
	        }
	        return highestVersion;
	   }

	    private static System.Collections.Generic.IEnumerable<Version> InstalledDotNetVersions()
		{
			var installedVersions = new Collection<Version>();
            using RegistryKey installedVersionsInfo = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP");

			if (installedVersionsInfo != null)
			{
				// Each version subkey is checked itself and through its Client and Full children.
				// Duplicates are dropped in GetDotNetVersion.
				foreach (var subVersionName in installedVersionsInfo.GetSubKeyNames())
				{
					// Find the names of the subkeys, these should be names like "v2.0.50727"
					GetDotNetVersion(installedVersionsInfo.OpenSubKey(subVersionName), subVersionName, installedVersions);

					//There also should be a Client 
					using var subKey = installedVersionsInfo.OpenSubKey(subVersionName);
                    if (subKey != null)
                    {
                        GetDotNetVersion(subKey.OpenSubKey("Client"), subVersionName, installedVersions);
                    }

					//and a full subkey for each version installed
					using var regKey = installedVersionsInfo.OpenSubKey(subVersionName);
					if (regKey != null)
					{
						GetDotNetVersion(regKey.OpenSubKey("Full"), subVersionName, installedVersions);
					}
				}
			}
			return installedVersions;
		}

		private static void GetDotNetVersion(RegistryKey parentKey, string subVersionName, Collection<Version> versions)
		{
			// The key opened for this call is released here.
			using var key = parentKey;
			if (parentKey != null)
			{
				// Only entries whose Install value is "1" are counted.
				if (Convert.ToString(parentKey.GetValue("Install"), CultureInfo.InvariantCulture) == "1")
				{
					// get the version name
					string versionName = Convert.ToString(parentKey.GetValue("Version"), CultureInfo.InvariantCulture);

					// If it is not there use the name of the subkey
					if (string.IsNullOrEmpty(versionName))
						versionName = subVersionName.StartsWith("v", StringComparison.OrdinalIgnoreCase) ? subVersionName.Substring(1) : subVersionName;


					// convert it to a version object
					var currentVersion = new Version(versionName);

					// Only keep a version that is not already found
					if (versions.Contains(currentVersion))
						return;

					versions.Add(currentVersion);
				}
			}
		}

		#endregion
	}
}
