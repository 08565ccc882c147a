/*
 * Decides where the library folder lives. It prompts the user or reads deployed registry settings,
 * and it makes sure the chosen folder exists and is writable. The prompt methods build a fresh
 * dialog view model through CreateModel and show it through the location UI. They loop until the
 * user cancels or picks a folder that CreateLibraryFolder accepts, and they show an error box
 * after each rejected folder. Property-change handlers on the location view models open a folder
 * picker for the "other" entry and keep the dialog's network flag in step with the selection,
 * writing to the shared _viewModel field. Location choices go to a usage tracker, and
 * TrackLocationSelection maps each location type to its own event.
 */
using Library.UI.LibraryLocation;
using SnagitCommonDotNet.Registry;
using SnagitCommonDotNet.Trackerbird;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.MessageBoxes;
using SnagitCommonDotNet.Utilities.Wrappers;
using SnagitCommonDotNetRes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Library.LibraryLocation
{
   internal sealed class LibraryLocationHandler : ILibraryLocation
   {
      public LibraryLocationHandler(ILibraryLocationFactory locationFactory, ILibraryLocationUI ui, IRegistryConfig registryConfig, IDirectory directory, IMessageBoxFactory messageBoxFactory, ITrackerbirdController trackerbird, IEnvironment environment)
      {
         _locationFactory = locationFactory;
         _ui = ui;
         _registryConfig = registryConfig;
         _directory = directory;
         _messageBoxFactory = messageBoxFactory;
         _trackerbird = trackerbird;
         _environment = environment;
      }

      #region ILIBRARYLOCATION METHODS
      /// <summary>
      /// Each loop pass shows the missing-library dialog and is told whether moving the library is
      /// disabled by either registry switch.
      /// </summary>
      public string PromptForMissingLibrary(string currentLocation)
      {
         // A relative path is resolved against the process's current directory, so the dialog
         // always shows a full path.
         if (!string.IsNullOrEmpty(currentLocation) && !System.IO.Path.IsPathRooted(currentLocation))
         {
            currentLocation = System.IO.Path.GetFullPath(currentLocation);
         }
         _trackerbird.TrackEventUnderGroup(TrackerGroup.Library, TrackerEvent.LibraryMissingLocationPrompt);
         while (true)
         {
            // The dialog's browse action opens the full location chooser with no preselected path
            // and with its warning shown.
            var folderPath = _ui.ShowMissingLibraryDialog(currentLocation, MovingLibraryIsDisabled(), () => SelectLibraryLocation(string.Empty, LibraryLocationPromptType.MissingLibrary, true));

            // A null or empty result means no folder was chosen; it is returned unchanged and
            // nothing is created.
            if (string.IsNullOrEmpty(folderPath) || CreateLibraryFolder(folderPath))
            {
               return folderPath;
            }

            _ = _messageBoxFactory.ShowMessageBox(MessageBoxType.CannotWriteToSelectedLibraryLocation);
         }
      }

      /// <summary>
      /// Returns the folder the user settled on, or an empty string when the chooser is cancelled.
      /// For FirstCapture and NewFeature prompts, either registry switch checked by
      /// PromptUserForLibraryLocationDisabled skips the UI entirely. In that case the method uses
      /// the given location, or the default local folder when none is given.
      /// </summary>
      public string PromptForLibraryLocation(string currentLocation, LibraryLocationPromptType promptType)
      {
         if (promptType == LibraryLocationPromptType.FirstCapture ||
             promptType == LibraryLocationPromptType.NewFeature)
         {
            if (PromptUserForLibraryLocationDisabled())
            {
               if (string.IsNullOrEmpty(currentLocation))
               {
                  currentLocation = _locationFactory.CreateLocalLocation().FolderPath;
               }

               // Creation is attempted without checking its result, and the choice is reported as
               // LocationType.Default.
               CreateLibraryFolder(currentLocation);
               TrackLocationSelection(LocationType.Default, currentLocation);

               return currentLocation;
            }
            _trackerbird.TrackEventUnderGroup(TrackerGroup.Library, TrackerEvent.LibraryNormalLocationPrompt);
         }

         while (true)
         {
            // Each pass rebuilds the dialog from the original currentLocation, so after a write
            // failure the dialog reopens with the earlier preselection rather than the rejected
            // folder.
            var selectedLocation = SelectLibraryLocation(currentLocation, promptType, false);
            
            if (selectedLocation == null)
            {
               return string.Empty;
            }

            if (CreateLibraryFolder(selectedLocation.FolderPath))
            {
               // Tracking fires only when the folder differs from the starting one. Re-confirming
               // the current library reports nothing, and ChangingLocation adds a separate
               // changed-location event.
               if (!selectedLocation.EqualsPath(currentLocation))
               {
                  TrackLocationSelection(selectedLocation.LocationType, selectedLocation.FolderPath);

                  if (promptType == LibraryLocationPromptType.ChangingLocation)
                  {
                     _trackerbird.TrackEventUnderGroup(TrackerGroup.Library, TrackerEvent.LibraryChangedLocation);
                  }
               }

               return selectedLocation.FolderPath;
            }
            _ = _messageBoxFactory.ShowMessageBox(MessageBoxType.CannotWriteToSelectedLibraryLocation);
         }
      }
      #endregion

      #region PUBLIC METHODS
      /// <summary>
      /// Resolves the library path that deployment stored in the registry. The stored value is
      /// either a LocationType name, which selects a cloud location, or a folder path that may
      /// contain environment variables. An unset value returns an empty string before anything is
      /// created or tracked.
      /// </summary>
      public string GetDeployedLibraryLocation()
      {
         var libraryFolderPath = _registryConfig.GetValue(StringItem.PreviousLibraryLocation);

         if (string.IsNullOrEmpty(libraryFolderPath))
         {
            return string.Empty;
         }

         // Enum.TryParse also accepts numeric text, so a value such as "2" is treated as a
         // location type, not a path. Example: "GoogleDrive" resolves to that cloud location's
         // folder if it exists, and otherwise to the default local folder.
         var parsed = Enum.TryParse(libraryFolderPath, out LocationType locationType);
         var localLocation = _locationFactory.CreateLocalLocation();

         if (parsed)
         {
            var cloudLocations = _locationFactory.CreateCloudLocations(true);

            var matchingLocation = cloudLocations.Find(ll => ll.LocationType == locationType);

            libraryFolderPath = matchingLocation?.Exists == true ? matchingLocation.FolderPath : localLocation.FolderPath;
         }
         else
         {
            // Example: "%USERPROFILE%\Library" expands to a full path. If that path equals the
            // default local folder, ignoring case, it counts as Default; otherwise it counts as
            // Custom.
            libraryFolderPath = _environment.ExpandEnvironmentVariables(libraryFolderPath);
            locationType = libraryFolderPath.Equals(localLocation.FolderPath, StringComparison.InvariantCultureIgnoreCase) ? LocationType.Default : LocationType.Custom;
         }

         // One-time setup guarded by a registry flag. The first call creates the folder and
         // reports it, then sets the flag whether or not creation succeeded, so later calls only
         // resolve the path.
         if (!_registryConfig.GetValue(BoolItem.DeployedLibraryFolderCreated))
         {
            CreateLibraryFolder(libraryFolderPath);
            TrackLocationSelection(locationType, libraryFolderPath);
            _trackerbird.TrackEventUnderGroup(TrackerGroup.Library, TrackerEvent.LibraryDeployedLocation);
            _registryConfig.SetValue(BoolItem.DeployedLibraryFolderCreated, true);
         }

         return libraryFolderPath;
      }
      #endregion

      #region PRIVATE METHODS
      /// <summary>
      /// Stores the new dialog model in _viewModel before showing it, because
      /// OnSelectedLocationChanged writes the network flag into whatever model that field holds. A
      /// confirmed dialog with no selected entry falls back to the local location; a dismissed
      /// dialog yields null.
      /// </summary>
      private LibraryLocationViewModel SelectLibraryLocation(string currentLocation, LibraryLocationPromptType promptType, bool showWarning)
      {
         _viewModel = CreateModel(currentLocation, promptType);

         return _ui.ShowLibraryLocationDialog(_viewModel, showWarning) ? _viewModel.GetSelectedLocation() ?? _viewModel.LocalLocation : null;
      }

      /// <summary>
      /// Maps the location type to its own tracker event; types with no mapping give 0 and send no
      /// event. Two extra events refine the report: one for a Default folder under
      /// LocalApplicationData, and one for a Custom folder on a network path.
      /// </summary>
      private void TrackLocationSelection(LocationType locationType, string locationDir)
      {
         var trackerEvent =
            locationType == LocationType.Default ? TrackerEvent.LibraryChoseDefaultLocation :
            locationType == LocationType.Custom ? TrackerEvent.LibraryChoseCustomLocation :
            locationType == LocationType.Box ? TrackerEvent.LibraryChoseBox :
            locationType == LocationType.DropboxBusiness ? TrackerEvent.LibraryChoseDropboxBusiness :
            locationType == LocationType.DropboxPersonal ? TrackerEvent.LibraryChoseDropboxPersonal :
            locationType == LocationType.GoogleDrive ? TrackerEvent.LibraryChoseGoogleDrive :
            locationType == LocationType.ICloud ? TrackerEvent.LibraryChoseiCloud :
            locationType == LocationType.OneDriveBusiness ? TrackerEvent.LibraryChoseOneDriveBusiness :
            locationType == LocationType.OneDrivePersonal ? TrackerEvent.LibraryChoseOneDrivePersonal : 0;

         if (trackerEvent != 0)
         {
            _trackerbird.TrackEventUnderGroup(TrackerGroup.Library, trackerEvent);
         }

         if (locationType == LocationType.Default && locationDir.StartsWith(_environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)))
         {
            _trackerbird.TrackEventUnderGroup(TrackerGroup.Library, TrackerEvent.LibraryChoseLocalAppDataLocation);
            return;
         }
         if (locationType == LocationType.Custom && Directory.PathIsNetworkPath(locationDir))
         {
            _trackerbird.TrackEventUnderGroup(TrackerGroup.Library, TrackerEvent.LibraryChoseCustomNetworkLocation);
         }
      }

      /// <summary>
      /// Builds the dialog model and marks one entry as selected. That is the local location when
      /// currentLocation is empty or matches it. Otherwise it is the first cloud location whose
      /// path matches, and failing that, the "other" entry filled from currentLocation. Example:
      /// "\\server\share\Lib" matching no cloud path becomes the other entry, named "Lib".
      /// </summary>
      private LibraryLocationDialogViewModel CreateModel(string currentLocation, LibraryLocationPromptType promptType)
      {
         var localLocation = _locationFactory.CreateLocalLocation();
         var otherLocation = new LibraryLocationViewModel(string.Empty);

         var cloudLocations = _locationFactory.CreateCloudLocations(true);
         
         if (string.IsNullOrEmpty(currentLocation) || localLocation.EqualsPath(currentLocation))
         {
            localLocation.IsSelected = true;
         }
         else
         {
            var selectedCloudLocation = cloudLocations.FirstOrDefault(x => x.EqualsPath(currentLocation));

            if (selectedCloudLocation != null)
            {
               selectedCloudLocation.IsSelected = true;
            }
            else
            {
               // This runs before any handler is attached, so setting IsSelected here does not
               // open the folder picker.
               SetOtherLocationFolder(otherLocation, currentLocation);

               otherLocation.IsSelected = true;
            }
         }

         // The initial network flag is computed directly because the change handlers are attached
         // only further down.
         var networkHostSelected = localLocation.IsSelected ? localLocation.IsNetworkLocation :
            otherLocation.IsSelected ? otherLocation.IsNetworkLocation :
            cloudLocations.FirstOrDefault(x => x.IsSelected).IsNetworkLocation;
         // Only the prompt types listed in PromptTypeToMessageDictionary have entries; any other
         // value throws KeyNotFoundException.
         var promptText = PromptTypeToMessageDictionary[promptType];

         // Cancel is hidden only when changing the location. "Don't ask me again" appears for
         // first-capture and new-feature prompts, and isCustom is set for missing-library and
         // changing-location prompts.
         var showCancel = promptType != LibraryLocationPromptType.ChangingLocation;
         var showDontAskMeAgain = promptType == LibraryLocationPromptType.NewFeature || promptType == LibraryLocationPromptType.FirstCapture;
         var isCustom = promptType == LibraryLocationPromptType.MissingLibrary || promptType == LibraryLocationPromptType.ChangingLocation;

         var model = new LibraryLocationDialogViewModel(promptText, showCancel, isCustom, showDontAskMeAgain, networkHostSelected, localLocation, otherLocation, cloudLocations)
         {
            SelectOtherLocationFolderPathCommand = new WPFCommonViewModel.Command.RelayCommand(() => SelectOtherLocationFolderPath(otherLocation))
         };

         // Track when otherLocation is selected 
         WeakEventManager<LibraryLocationViewModel, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(otherLocation, nameof(otherLocation.PropertyChanged), OnOtherLocationPropertyChanged);
         // The local entry, the other entry and every location listed by the model all feed
         // OnSelectedLocationChanged. WeakEventManager stops these view models from keeping this
         // handler alive through the subscriptions.
         WeakEventManager<LibraryLocationViewModel, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(localLocation, nameof(localLocation.PropertyChanged), OnSelectedLocationChanged);
         WeakEventManager<LibraryLocationViewModel, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(otherLocation, nameof(otherLocation.PropertyChanged), OnSelectedLocationChanged);

         // Report changes when the selected location is modified
         foreach (var location in model.LocationsWithExistingLibraryFound.Concat(model.LocationsWithoutExistingLibraryFound))
         {
            WeakEventManager<LibraryLocationViewModel, System.ComponentModel.PropertyChangedEventArgs>.AddHandler(location, nameof(location.PropertyChanged), OnSelectedLocationChanged);
         }

         return model;
      }

      /// <summary>
      /// When the other entry becomes selected with no folder yet, this opens the folder picker.
      /// Cancelling the picker unselects the entry again, so no empty path stays selected.
      /// </summary>
      private void OnOtherLocationPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         // Bring up folder picker when we select Other Location
         if (e.PropertyName == nameof(LibraryLocationViewModel.IsSelected))
         {
            if (sender is LibraryLocationViewModel selectedLocation && selectedLocation.IsSelected && string.IsNullOrEmpty(selectedLocation.FolderPath))
            {
               if (!SelectOtherLocationFolderPath(selectedLocation))
               {
                  selectedLocation.IsSelected = false;
               }
            }
         }
      }

      /// <summary>
      /// Copies the network flag of whichever entry is selected into the current dialog model. This
      /// happens when the selection moves and also when the selected entry's own flag changes.
      /// </summary>
      private void OnSelectedLocationChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
      {
         if (e.PropertyName == nameof(LibraryLocationViewModel.IsSelected) ||
             e.PropertyName == nameof(LibraryLocationViewModel.IsNetworkLocation))
         {
            if (sender is LibraryLocationViewModel selectedLocation && selectedLocation.IsSelected)
            {
               _viewModel.IsLibraryNetworkLocation = selectedLocation.IsNetworkLocation;
            }
         }
      }

      /// <summary>
      /// Returns false when the picker is cancelled, leaving the entry untouched. FolderPath is set
      /// before IsSelected, so the resulting change event reaches OnOtherLocationPropertyChanged
      /// with a non-empty path and does not open a second picker. The dialog's select-folder
      /// command also calls this method.
      /// </summary>
      private bool SelectOtherLocationFolderPath(LibraryLocationViewModel otherLocation)
      {
         if (_ui.ShowFolderSelectDialog(out var folderPath))
         {
            SetOtherLocationFolder(otherLocation, folderPath);

            if (!otherLocation.IsSelected)
            {
               otherLocation.IsSelected = true;
            }

            return true;
         }

         return false;
      }

      /// <summary>
      /// Example: "D:\" is its own root and is shown as "D:\"; "D:\Pictures\Lib" is shown as "Lib".
      /// The icon and the network flag come from the chosen folder.
      /// </summary>
      private void SetOtherLocationFolder(LibraryLocationViewModel otherLocation, string folderPath)
      {
            otherLocation.Name = System.IO.Path.GetPathRoot(folderPath) == folderPath ? folderPath : System.IO.Path.GetFileName(folderPath.TrimBackslash());
            otherLocation.Icon = _directory.GetIcon(folderPath);
            otherLocation.FolderPath = folderPath;
            otherLocation.IsNetworkLocation = Directory.PathIsNetworkPath(folderPath);
      }

      // Create the library folder and check that it is writable
      private bool CreateLibraryFolder(string folderPath)
      {
         // The condition short-circuits: the write check runs only if the folder exists or was
         // created, and the attributes change only when both checks pass.
         if (_directory.CreateDirectoryIfItDoesntExist(folderPath) && _directory.CanWriteToDirectory(folderPath))
         {
            _directory.EditAttributesOfFolder(folderPath, SHARED_FILE_ATTRIBUTES_TO_SET, SHARED_FILE_ATTRIBUTES_TO_REMOVE);

            return true;
         }

         return false;
      }

      // Return true if either setting disables moving the library
      private bool MovingLibraryIsDisabled()
      {
         return _registryConfig.GetValue(BoolItem.DataStoreNoMoveHKLM) || _registryConfig.GetValue(BoolItem.DataStoreNoMoveHKCU);
      }

      // Return true if prompting for the library location is disabled
      private bool PromptUserForLibraryLocationDisabled()
      {
         return _registryConfig.GetValue(BoolItem.DisableLibraryLocationPromptForCustomerCapture) || _registryConfig.GetValue(BoolItem.DisableLibraryLocationPromptForCustomerLocate);
      }
      #endregion

      #region MEMBERS
      /// <summary>
      /// Dialog header text for each prompt type; missing-library and changing-location prompts get
      /// no header text.
      /// </summary>
      private readonly static Dictionary<LibraryLocationPromptType, string> PromptTypeToMessageDictionary = new Dictionary<LibraryLocationPromptType, string>
      {
         [LibraryLocationPromptType.FirstCapture] = Resources.LibraryLocationAfterFirstCaptureHeader,
         [LibraryLocationPromptType.NewFeature] = Resources.LibraryLocationNewFeatureHeader,
         [LibraryLocationPromptType.MissingLibrary] = string.Empty,
         [LibraryLocationPromptType.ChangingLocation] = string.Empty
      };
      private readonly ILibraryLocationFactory _locationFactory;
      private readonly ILibraryLocationUI _ui;
      private readonly IRegistryConfig _registryConfig;
      private readonly IDirectory _directory;
      private readonly IMessageBoxFactory _messageBoxFactory;
      private readonly ITrackerbirdController _trackerbird;
      private readonly IEnvironment _environment;
      /// <summary>
      /// Dialog model from the most recent SelectLibraryLocation call; the selection-change handler
      /// writes to it.
      /// </summary>
      private LibraryLocationDialogViewModel _viewModel;
      
      // Pinned attribute to set; unpinned and recall-on-data-access attributes to remove
      private const uint SHARED_FILE_ATTRIBUTES_TO_SET = 0x00080000;
      private const uint SHARED_FILE_ATTRIBUTES_TO_REMOVE = 0x00500000;
      #endregion
   }
}
