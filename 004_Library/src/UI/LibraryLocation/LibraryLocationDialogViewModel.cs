/*
 * Holds the data for the library location dialog: a local option, an "other" option, and cloud
 * locations that the constructor sorts once into three fixed groups, each with a cached Any flag.
 * The template selector reads those flags to choose one of three templates. After the dialog
 * closes, GetSelectedLocation reports which option the user picked.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using WPFCommonViewModel.ViewModel;

namespace Library.UI.LibraryLocation
{
    public sealed class LibraryLocationDialogViewModel : ViewModelBase
    {
        private readonly List<LibraryLocationViewModel> _cloudLibraryLocations;
        public string Message { get; }
        public bool ShowExtendedMessage { get; }
        public bool ShowDialogTitle { get; }
        public bool ForceUserToChoose { get; }
        private bool _isLibraryNetworkLocation;
        public bool IsLibraryNetworkLocation
        {
            get => _isLibraryNetworkLocation;
            set => SetProperty(ref _isLibraryNetworkLocation, value);
        }

        public LibraryLocationDialogViewModel(string message, bool showExtendedMessage, bool showDialogTitle, bool forceUserToChoose,
            bool isLibraryNetworkLocation, LibraryLocationViewModel localLocation, LibraryLocationViewModel otherLocation,
            IEnumerable<LibraryLocationViewModel> cloudLocations)
        {
            Message = message;
            ShowExtendedMessage = showExtendedMessage;
            ShowDialogTitle = showDialogTitle;
            ForceUserToChoose = forceUserToChoose;
            IsLibraryNetworkLocation = isLibraryNetworkLocation;
            LocalLocation = localLocation;
            OtherLocation = otherLocation;
            // Copied once so the source is enumerated a single time, and the three filters below
            // and GetSelectedLocation all read the same snapshot; a null cloudLocations throws
            // here.
            _cloudLibraryLocations = cloudLocations.ToList();
            // The three groups split the list with no overlap. For example, A (exists, has a
            // library), B (exists, empty) and C (missing) land in one group each. The groups are
            // built only here, so later changes to Exists or HasExistingLibrary do not move an
            // item.
            LocationsWithExistingLibraryFound = _cloudLibraryLocations
                .Where(x => x.Exists && x.HasExistingLibrary)
                .ToList();
            LocationsWithoutExistingLibraryFound = _cloudLibraryLocations
                .Where(x => x.Exists && !x.HasExistingLibrary)
                .ToList();
            LocationsNotFound = _cloudLibraryLocations
                .Where(x => !x.Exists)
                .ToList();
            // Cached once for the bindings and for the template selector, matching the groups
            // fixed above.
            AnyLocationsWithExistingLibraryFound = LocationsWithExistingLibraryFound.Any();
            AnyLocationsWithoutExistingLibraryFound = LocationsWithoutExistingLibraryFound.Any();
            AnyLocationsNotFound = LocationsNotFound.Any();
        }

        /// <summary>
        /// Checks local first, then other, then the first selected cloud location in list order,
        /// and returns null when nothing is selected. A null LocalLocation or OtherLocation throws
        /// here.
        /// </summary>
        public LibraryLocationViewModel GetSelectedLocation()
        {
            return LocalLocation.IsSelected
                ? LocalLocation
                : OtherLocation.IsSelected
                    ? OtherLocation
                    : _cloudLibraryLocations.FirstOrDefault(x => x.IsSelected);
        }

        public LibraryLocationViewModel LocalLocation { get; }
        public LibraryLocationViewModel OtherLocation { get; }
        public IReadOnlyCollection<LibraryLocationViewModel> LocationsWithExistingLibraryFound { get; }
        public bool AnyLocationsWithExistingLibraryFound { get; }
        public IReadOnlyCollection<LibraryLocationViewModel> LocationsWithoutExistingLibraryFound { get; }
        public bool AnyLocationsWithoutExistingLibraryFound { get; }
        public IReadOnlyCollection<LibraryLocationViewModel> LocationsNotFound { get; }
        public bool AnyLocationsNotFound { get; }
        public ICommand SelectOtherLocationFolderPathCommand { get; set; }
    }

    [ExcludeFromCodeCoverage]
    internal sealed class LibraryLocationSelectionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate FoundLocationsWithExistingLibraryTemplate { get; set; }
        public DataTemplate FoundLocationsButNoExistingLibraryTemplate { get; set; }
        public DataTemplate NoLocationsFoundTemplate { get; set; }

        /// <summary>
        /// Priority follows the order of the checks: any location with an existing library wins
        /// even if others are empty or missing. For example, one empty and one missing location
        /// give the found-but-no-library template. An empty cloud list, or one where every location
        /// is missing, gives the not-found template; any item that is not the dialog model gets
        /// null.
        /// </summary>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is LibraryLocationDialogViewModel model)
            {
                if (model.AnyLocationsWithExistingLibraryFound)
                {
                    return FoundLocationsWithExistingLibraryTemplate;
                }

                if (model.AnyLocationsWithoutExistingLibraryFound)
                {
                    return FoundLocationsButNoExistingLibraryTemplate;
                }

                return NoLocationsFoundTemplate;
            }

            return null;
        }
    }
}
