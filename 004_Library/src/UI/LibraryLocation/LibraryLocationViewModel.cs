using System;
using Library.LibraryLocation;
using SnagitCommonDotNet.Utilities;
using WPFCommonViewModel.ViewModel;

namespace Library.UI.LibraryLocation
{
    /// <summary>
    ///     Wrapper for a Library Location.
    /// </summary>
    public sealed class LibraryLocationViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing fields; each setter goes through SetProperty so bindings only hear of real
        /// changes.
        /// </summary>
        private string _name;
        private System.Windows.Media.ImageSource _icon;
        private string _folderPath;
        private bool _isSelected;
        private bool _isNetworkLocation;

        /// <summary>
        ///     Gets or sets a value indicating whether this library location already contains library files.
        /// </summary>
        public bool HasExistingLibrary { get; set; }

        /// <summary>
        ///     Gets or sets the location type.
        /// </summary>
        public LocationType LocationType { get; set; }

        /// <summary>
        ///     Initializes a new instance of the <see cref="LibraryLocationViewModel" /> class.
        /// </summary>
        /// <param name="name">The name of the library location.</param>
        public LibraryLocationViewModel(string name)
        {
            // The name is set directly here, so no change notification is raised during
            // construction.
            _name = name;
        }

        /// <summary>
        ///     Gets or sets the name of this library location.
        /// </summary>
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        /// <summary>
        ///     Gets or sets the icon for this library location.
        /// </summary>
        public System.Windows.Media.ImageSource Icon
        {
            get => _icon;
            set => SetProperty(ref _icon, value);
        }

        /// <summary>
        ///     Gets or sets the path where this library location exists on disk.
        /// </summary>
        public string FolderPath
        {
            get => _folderPath;
            set
            {
                // Exists is derived from FolderPath, so bindings on it are told to refresh only
                // when the path really changes.
                if (SetProperty(ref _folderPath, value))
                {
                    OnPropertyChanged(nameof(Exists));
                }
            }
        }

        /// <summary>
        ///     Gets a value indicating whether the path to this library location exists.
        /// </summary>
        public bool Exists => !String.IsNullOrEmpty(FolderPath);

        /// <summary>
        ///     Gets or sets a value indicating whether this item is selected.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        ///     Gets or sets whether this is a network location.
        /// </summary>
        public bool IsNetworkLocation
        {
            get => _isNetworkLocation;
            set => SetProperty(ref _isNetworkLocation, value);
        }

        /// <summary>
        ///     Check if this folder path is the same as another folder path.
        /// </summary>
        /// <param name="folderPath">The folder path to compare against.</param>
        /// <returns>A value indicating whether the two paths are the same.</returns>
        public bool EqualsPath(string folderPath)
        {
            // Two empty or null paths never compare equal. The comparison ignores case and a
            // trailing backslash, so "C:\Docs\" matches "c:\docs".
            return !String.IsNullOrEmpty(FolderPath)
                && !String.IsNullOrEmpty(folderPath)
                && String.Equals(folderPath.TrimBackslash(), FolderPath.TrimBackslash(), StringComparison.InvariantCultureIgnoreCase);
        }
    }
}
