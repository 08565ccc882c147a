/*
 * Builds view models for the places a library can be stored: one local location and one entry per
 * supported cloud service. The local entry uses the user's documents folder, falling back to the
 * user settings directory when documents is on a network path. Cloud entries take their display
 * name from Names, their icon from the icon provider and, optionally, their folder from the
 * detector, whose cache is cleared before each batch.
 */
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.Wrappers;
using System;
using System.Collections.Generic;
using System.Linq;
using Library.UI.LibraryLocation;
using IEnvironment = SnagitCommonDotNet.Utilities.Wrappers.IEnvironment;

namespace Library.LibraryLocation
{
    internal sealed class LibraryLocationFactory : ILibraryLocationFactory
    {
        private readonly ICloudLibraryDetector _detector;
        private readonly ICloudIconProvider _iconProvider;
        private readonly IDirectory _directory;
        private readonly IEnvironment _environment;
        private readonly ISnagitPaths _snagitPaths;

        public LibraryLocationFactory(ICloudLibraryDetector detector, ICloudIconProvider iconProvider, IDirectory directory, IEnvironment environment, ISnagitPaths snagitPaths)
        {
            _detector = detector;
            _iconProvider = iconProvider;
            _directory = directory;
            _environment = environment;
            _snagitPaths = snagitPaths;
        }

        public LibraryLocationViewModel CreateLocalLocation()
        {
            string location = _environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            bool isNetworkPath = false;

            // When documents is on a network path, a non-network user settings directory is
            // preferred, with a "Documents" subfolder as the library folder and IsNetworkLocation
            // left false.
            if (Directory.PathIsNetworkPath(location))
            {
                string path = _snagitPaths.UserSettingsDirectory;
                isNetworkPath = true;
                if (!Directory.PathIsNetworkPath(path))
                {
                    return new LibraryLocationViewModel(SnagitCommonDotNetRes.Resources.LibraryLocationUserSettingsLocation)
                    {
                        LocationType = LocationType.Default,
                        Icon = _directory.GetIcon(path),
                        FolderPath = System.IO.Path.Combine(path, "Documents"),
                    };                    
                }                
            }

            // Reached when documents is local, or when both it and the user settings directory are
            // network paths; only the latter sets IsNetworkLocation.
            return new LibraryLocationViewModel(SnagitCommonDotNetRes.Resources.LibraryLocationLocalLocation)
            {
                LocationType = LocationType.Default,
                Icon = _directory.GetIcon(location),
                FolderPath = System.IO.Path.Combine(location, "Snagit"),
                IsNetworkLocation = isNetworkPath,
            };
        }

        public List<LibraryLocationViewModel> CreateCloudLocations(bool getFolderPaths = true)
        {
            // Clearing first makes the detector re-read Dropbox's info.json, so each batch
            // reflects the current disk state.
            _detector.ClearCachedPaths();

            // Every LocationType value is taken in declaration order, and only those with a name
            // in Names are kept, so Default gets no cloud entry.
            return Enum.GetValues(typeof(LocationType))
                .Cast<LocationType>()
                .Where(Names.ContainsKey)
                .Select(x => CreateCloudLocation(x, getFolderPaths)).ToList();
        }

        private LibraryLocationViewModel CreateCloudLocation(LocationType locationType, bool getFolderPath)
        {
            LibraryLocationViewModel locationViewModel = new LibraryLocationViewModel(Names[locationType])
            {
                Icon = _iconProvider.GetIcon(locationType),
                LocationType = locationType,
            };

            // With getFolderPath false only name, icon and type are set; FolderPath stays null, so
            // Exists is false.
            if (getFolderPath)
            {
                string folderPath = _detector.GetFolderPath(locationType);
                if (!string.IsNullOrEmpty(folderPath) && _directory.Exists(folderPath))
                {
                    // Network status comes from the service's root folder; the library folder is a
                    // fixed subfolder inside it that need not exist yet.
                    locationViewModel.IsNetworkLocation = Directory.PathIsNetworkPath(folderPath);
                    folderPath = System.IO.Path.Combine(folderPath, "Snagit");
                    locationViewModel.FolderPath = folderPath;
                    // True only if that subfolder exists and at least one top-level file passes
                    // LibraryUtils.IsLibraryFile; subdirectories are not searched.
                    locationViewModel.HasExistingLibrary = _directory.Exists(folderPath) && _directory.GetFiles(folderPath, "*", System.IO.SearchOption.TopDirectoryOnly).Any(LibraryUtils.IsLibraryFile);
                }
            }

            return locationViewModel;
        }

        /// <summary>
        /// Keys decide which location types CreateCloudLocations offers; values are localized
        /// display names.
        /// </summary>
        private static readonly Dictionary<LocationType, string> Names = new Dictionary<LocationType, string>
        {
            [LocationType.Box] = SnagitCommonDotNetRes.Resources.BoxAppName,
            [LocationType.DropboxPersonal] = SnagitCommonDotNetRes.Resources.DropboxPersonalAppName,
            [LocationType.DropboxBusiness] = SnagitCommonDotNetRes.Resources.DropboxBusinessAppName,
            [LocationType.GoogleDrive] = SnagitCommonDotNetRes.Resources.GoogleDriveAppName,
            [LocationType.ICloud] = SnagitCommonDotNetRes.Resources.iCloudAppName,
            [LocationType.OneDriveBusiness] = SnagitCommonDotNetRes.Resources.OneDriveBusinessAppName,
            [LocationType.OneDrivePersonal] = SnagitCommonDotNetRes.Resources.OneDrivePersonalAppName
        };
    }
}
