/*
 * Finds the local sync folder of each supported cloud storage service, each by its own route. Box
 * and Dropbox come from files under the user's local or roaming application data folder, Google
 * Drive and iCloud from 64-bit registry values, and OneDrive from user environment variables.
 * GetFolderPath is the single entry point: it dispatches on the location type and turns any
 * exception into an empty string, so an empty result means "not found". Both Dropbox paths are
 * parsed together from one JSON file and kept in fields until ClearCachedPaths resets them.
 * Environment, file and registry access all go through injected wrappers.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using SnagitCommonDotNet.Registry;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.Wrappers;
using IEnvironment = SnagitCommonDotNet.Utilities.Wrappers.IEnvironment;

namespace Library.LibraryLocation
{
    internal sealed class CloudLibraryDetector : ICloudLibraryDetector
    {
        /// <summary>
        /// Key under HKEY_LOCAL_MACHINE whose subkeys are searched for the iCloud Drive sync root.
        /// </summary>
        private const string SyncRootManagerRegKey = "Software\\Microsoft\\Windows\\CurrentVersion\\Explorer\\SyncRootManager\\";
        private const string ICloudDriveRegKeyName = "iCloudDrive";
        private const string OneDriveBusinessEnvironmentVariable = "OneDriveCommercial";
        private const string OneDrivePersonalEnvironmentVariable = "OneDriveConsumer";

        private readonly IEnvironment _environment;
        private readonly IFileAccessor _fileAccessor;
        private readonly IRegistryKeyWrapper _registryKeyWrapper;

        /// <summary>
        /// Cached results of GetDropboxPaths; an empty value means not yet read or not found, and
        /// both cases trigger a fresh read on the next request.
        /// </summary>
        private string _dropboxPersonalPath;
        private string _dropboxBusinessPath;

        public CloudLibraryDetector(IEnvironment environment, IFileAccessor fileAccessor, IRegistryKeyWrapper registryKeyWrapper)
        {
            _environment = environment;
            _fileAccessor = fileAccessor;
            _registryKeyWrapper = registryKeyWrapper;
        }

        public string GetFolderPath(LocationType locationType)
        {
            try
            {
                switch (locationType)
                {
                    case LocationType.Box:
                    {
                        return GetBoxFolderPath();
                    }

                    case LocationType.DropboxPersonal:
                    {
                        return GetDropboxPersonalFolderPath();
                    }

                    case LocationType.DropboxBusiness:
                    {
                        return GetDropboxBusinessFolderPath();
                    }

                    case LocationType.GoogleDrive:
                    {
                        return GetGoogleDriveFolderPath();
                    }

                    case LocationType.ICloud:
                    {
                        return GetICloudDriveFolderPath();
                    }

                    case LocationType.OneDriveBusiness:
                    {
                        // OneDrive folders are the raw values of user-level environment variables;
                        // unlike the other services nothing is read from disk or registry here.
                        return _environment.GetEnvironmentVariable(OneDriveBusinessEnvironmentVariable, EnvironmentVariableTarget.User);
                    }

                    case LocationType.OneDrivePersonal:
                    {
                        return _environment.GetEnvironmentVariable(OneDrivePersonalEnvironmentVariable, EnvironmentVariableTarget.User);
                    }

                    default:
                    {
                        return String.Empty;
                    }
                }
            }
            catch
            {
                // Any failure, such as an unreadable file, malformed JSON or a registry value of
                // an unexpected type, is reported the same as a missing service.
                return String.Empty;
            }
        }

        /// <summary>
        /// Makes the next Dropbox lookup re-read info.json; the other services are looked up afresh
        /// on every call and have nothing to clear.
        /// </summary>
        public void ClearCachedPaths()
        {
            _dropboxPersonalPath = String.Empty;
            _dropboxBusinessPath = String.Empty;
        }

        private string GetBoxFolderPath()
        {
            // In registry
            // HKEY_CURRENT_USER\Software\Box\Box\tools_TO
            // HKEY_CURRENT_USER\Software\Box\Box\ProcessExplorerStatus
            // In file %LOCALAPPDATA%\Box Sync\sync_root_folder.txt
            string fullFilePath = FindFileInAppData("Box Sync\\sync_root_folder.txt");
            if (!String.IsNullOrEmpty(fullFilePath))
            {
                // The file's entire text is returned as the path, without trimming.
                return _fileAccessor.ReadAllText(fullFilePath);
            }
            
            return String.Empty;
        }

        private string GetDropboxPersonalFolderPath()
        {
            // Empty also covers a previous read that found no personal account, so in that case
            // each call re-reads info.json.
            if (String.IsNullOrEmpty(_dropboxPersonalPath))
            {
                GetDropboxPaths();
            }

            return _dropboxPersonalPath;
        }

        private string GetDropboxBusinessFolderPath()
        {
            if (String.IsNullOrEmpty(_dropboxBusinessPath))
            {
                GetDropboxPaths();
            }

            return _dropboxBusinessPath;
        }

        private void GetDropboxPaths()
        {
            // Both caches are emptied first, so a missing file or section leaves them empty rather
            // than holding an older value.
            _dropboxPersonalPath = String.Empty;
            _dropboxBusinessPath = String.Empty;

            // Not in Registry
            // %LOCALAPPDATA%\Dropbox\info.json
            // %APPDATA%\Dropbox\info.json
            string fullFilePath = FindFileInAppData("Dropbox\\info.json");
            if (String.IsNullOrEmpty(fullFilePath))
            {
                return;
            }

            string text = _fileAccessor.ReadAllText(fullFilePath);
            JObject jObject = JObject.Parse(text);
            if (jObject != null)
            {
                // The top-level "personal" and "business" objects are each optional; the "path"
                // property of each becomes its cached path, and an absent account type stays
                // empty.
                if (jObject.TryGetValue("personal", StringComparison.InvariantCulture, out JToken value))
                {
                    _dropboxPersonalPath = value.Value<string>("path");
                }

                if (jObject.TryGetValue("business", StringComparison.InvariantCulture, out value))
                {
                    _dropboxBusinessPath = value.Value<string>("path");
                }
            }
        }

        private string GetGoogleDriveFolderPath()
        {
            // In Registry
            // HKEY_CURRENT_USER\Software\Google\DriveFS\Share\SyncTargets
            if (!_registryKeyWrapper.KeyExists(RegistryHive.CurrentUser, RegistryView.Registry64, "Software\\Google\\DriveFS\\Share"))
            {
                return String.Empty;
            }
            // SyncTargets is read as binary from the same 64-bit current-user key; a missing value
            // gives the null default and an empty result.
            byte[] syncTargets = (byte[])_registryKeyWrapper.GetValue(RegistryHive.CurrentUser, RegistryView.Registry64, "Software\\Google\\DriveFS\\Share", "SyncTargets", null);
            if (syncTargets == null || syncTargets.Length == 0)
            {
                return String.Empty;
            }

            // The bytes are decoded as UTF-8 and split into lines; only lines containing the
            // '\x1a' separator are examined, and each of their segments is scanned for a
            // drive-letter path.
            string syncTargetsStr = Encoding.UTF8.GetString(syncTargets, 0, syncTargets.Length);
            string[] syncPairs = syncTargetsStr.Split('\n');

            foreach (string syncPair in syncPairs)
            {
                if (syncPair.Contains('\x1a'))
                {
                    string[] syncParts = syncPair.Split('\x1a');
                    foreach (string syncPart in syncParts)
                    {
                        if (String.IsNullOrEmpty(syncPart) || syncPart[0] == 21)
                        {
                            continue;
                        }

                        string drivePath = String.Empty;

                        // ReSharper disable once ForCanBeConvertedToForeach
                        for (int i = 0; i < syncPart.Length; ++i)
                        {
                            // The path starts at the first letter directly followed by a colon and
                            // runs to the end of the segment, e.g. "abG:\My Drive" yields "G:\My
                            // Drive"; a colon at index 0 or after a non-letter is ignored.
                            if (syncPart[i] == ':' && i > 0 && char.IsLetter(syncPart[i - 1]))
                            {
                                drivePath = syncPart.Substring(i - 1);
                                break;
                            }
                        }

                        if (!String.IsNullOrEmpty(drivePath))
                        {
                            string desktopIniFile = System.IO.Path.Combine(drivePath, "desktop.ini");
                            // A candidate counts only if its desktop.ini exists and mentions
                            // GoogleDriveFS.exe; the first such candidate is returned and later
                            // segments are not examined.
                            if (_fileAccessor.Exists(desktopIniFile))
                            {
                                string desktopIniText = _fileAccessor.ReadAllText(desktopIniFile);
                                if (!String.IsNullOrEmpty(desktopIniText) && desktopIniText.Contains("GoogleDriveFS.exe"))
                                {
                                    return drivePath;
                                }
                            }
                        }
                    }
                }
            }

            return String.Empty;
        }

        private string GetICloudDriveFolderPath()
        {
            // In Registry
            // HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Explorer\SyncRootManager\iCloudDrive!S-1-5-21-<>!<>!com.apple.CloudDocs.iCloudDesktop\UserSyncRoots
            if (!_registryKeyWrapper.KeyExists(RegistryHive.LocalMachine, RegistryView.Registry64, SyncRootManagerRegKey))
            {
                return String.Empty;
            }

            string[] subKeyNames = _registryKeyWrapper.GetSubKeyNames(RegistryHive.LocalMachine, RegistryView.Registry64, SyncRootManagerRegKey);
            // A subkey whose name starts with "iCloudDrive" is required; without one the result is
            // empty.
            if (!subKeyNames.IfAnyGetFirst(x => x.StartsWith(ICloudDriveRegKeyName), out string regKey))
            {
                return String.Empty;
            }

            // The subkey name must split on '!' into exactly three parts; the middle part names
            // the value to read, e.g. subkey "iCloudDrive!A!B" reads value "A" under
            // iCloudDrive!A!B\UserSyncRoots.
            string[] parts = regKey.Split('!');
            if (parts.Length != 3)
            {
                return String.Empty;
            }

            string valueName = parts[1];

            string userSyncRootsKey = System.IO.Path.Combine(SyncRootManagerRegKey, regKey, "UserSyncRoots");
            // Path.Combine joins the registry key path with backslashes; a missing value returns
            // the empty default.
            return (string)_registryKeyWrapper.GetValue(RegistryHive.LocalMachine, RegistryView.Registry64, userSyncRootsKey, valueName, String.Empty);
        }

        private string FindFileInAppData(string subFilePath)
        {
            // Local application data is checked before roaming application data; the first
            // existing full path is returned, or empty if neither exists.
            string fullFilePath = System.IO.Path.Combine(_environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData), subFilePath);
            if (!_fileAccessor.Exists(fullFilePath))
            {
                fullFilePath = System.IO.Path.Combine(_environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), subFilePath);
                if (!_fileAccessor.Exists(fullFilePath))
                {
                    return String.Empty;
                }
            }

            return fullFilePath;
        }
    }
}
