using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Data;
using System.Windows.Input;
using WPFCommonViewModel.ViewModel;

namespace Library.UI
{
    /// <summary>
    /// Represents the main view model for the library view.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public sealed class LibraryViewModel : ViewModelBase
    {
        private string _selectedCategoryID = "";
        private string _searchFilter = "";

        private LibraryItemViewModelCollection _libraryResults = new LibraryItemViewModelCollection();

        /// <summary>
        /// Gets or sets the collection of categories to display in the categories view.
        /// </summary>
        private ObservableCollection<CategoryItemViewModel> _categories;
        public ObservableCollection<CategoryItemViewModel> Categories
        {
            get
            {
                if (_categories == null)
                {
                    _categories = new ObservableCollection<CategoryItemViewModel>();
                    // The collection itself is the lock object, so UpdateCategories can lock
                    // Categories and keep in step with WPF bindings that read it from other
                    // threads.
                    BindingOperations.EnableCollectionSynchronization(_categories, _categories);
                }

                return _categories;
            }
            set
            {
                if (SetProperty(ref _categories, value))
                {
                    // A replaced collection is a new instance, so it must be registered again or
                    // cross-thread binding access to it is no longer synchronized.
                    BindingOperations.EnableCollectionSynchronization(_categories, _categories);
                }
            }
        }


        /// <summary>
        /// Updates the existing categories to match the new categories.
        /// </summary>
        /// <remarks>This function attempts to update or replace the existing categories with the new
        /// data without losing information such as selection states.</remarks>
        /// <param name="newCategories">The categories to update to.</param>
        /// <returns>True if the categories fundamentally changed; otherwise, false.</returns>
        public bool UpdateCategories(ObservableCollection<CategoryItemViewModel> newCategories)
        {
            // The tree is updated in place when its shape is unchanged, so selection and expansion
            // state survive a refresh. Any difference in count or ID order makes it replace the
            // whole collection.
            var hasChanged = false;
            lock (Categories)
            {
                // A different top-level count means a structural change, and the per-item walk is
                // skipped.
                hasChanged |= newCategories.Count != Categories.Count;
                if (!hasChanged)
                {
                    for (var idx = 0; idx < Categories.Count; idx++)
                    {
                        // Items are paired by index, so a reordering counts as a change. Items
                        // before the first mismatch have already had their values copied in place.
                        if (UpdateCategory(Categories[idx], newCategories[idx]))
                        {
                            hasChanged = true;
                            break;
                        }
                    }
                }
            }

            if (hasChanged)
            {
                // This happens outside the lock. The setter registers the new collection for
                // synchronization and raises the change notification.
                Categories = newCategories;
            }

            return hasChanged;
        }

        /// <summary>
        /// Updates the specified category and its children to match the new category and its children.
        /// </summary>
        /// <param name="existingCategory">The category to update.</param>
        /// <param name="newCategory">The category to use for the update.</param>
        /// <returns>If true, the categories have fundamentally changed and the property bindings will need to be rebuilt,
        /// otherwise false.</returns>
        bool UpdateCategory(CategoryItemViewModel existingCategory, CategoryItemViewModel newCategory)
        {
            var hasChanged = false;
            // An ID mismatch means a different item at this position, and the caller must rebuild.
            // Nothing is copied in that case.
            if (existingCategory.ID == newCategory.ID)
            {
                // This runs before the child count check, so this node's own values are updated
                // even when its children later force a rebuild.
                existingCategory.CopyUpdatesFrom(newCategory);
                hasChanged |= existingCategory.Children.Count != newCategory.Children.Count;
                if (!hasChanged)
                {
                    for (var idx = 0; idx < existingCategory.Children.Count; idx++)
                    {
                        // Recursion is depth-first and stops at the first changed descendant, so
                        // later siblings are neither compared nor updated.
                        if (UpdateCategory(existingCategory.Children[idx], newCategory.Children[idx]))
                        {
                            hasChanged = true;
                            break;
                        }
                    }
                }
            }
            else
            {
                hasChanged = true;
            }

            return hasChanged;
        }

        /// <summary>
        /// Gets or sets the currently selected category.
        /// </summary>
        public CategoryItemViewModel SelectedCategory
        {
            get { return _selectedCategory; }

            set
            {
                // Only the new selection is flagged. The IsSelected flag of the previously
                // selected item is not cleared here.
                if (SetProperty(ref _selectedCategory, value))
                {
                    if (_selectedCategory != null)
                    {
                        _selectedCategory.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Searches the categories for the specified ID.
        /// </summary>
        /// <param name="categories">The categories to search.</param>
        /// <param name="ID">The ID to search for.</param>
        private CategoryItemViewModel ItemWithID(ObservableCollection<CategoryItemViewModel> categories, string ID)
        {
            // Depth-first search that returns the first item with a matching ID. It descends only
            // into items whose IsGroup is true, and returns null when nothing matches.
            foreach (var category in categories)
            {
                if (category.ID == ID)
                {
                    return category;
                }

                if (category.IsGroup)
                {
                    var result = ItemWithID(category.Children, ID);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Gets or sets the ID of the currently selected category.
        /// </summary>
        private CategoryItemViewModel _selectedCategory;
        public string SelectedCategoryID
        {
            get
            {
                return _selectedCategoryID;

            }
            set
            {
                // The selected category is looked up again even when the ID is unchanged. It
                // becomes null when the ID is not found in the current tree.
                SetProperty(ref _selectedCategoryID, value);
                SelectedCategory = ItemWithID(Categories, _selectedCategoryID);
            }
        }

        /// <summary>
        /// Refreshes the specified category.
        /// </summary>
        /// <param name="categoryItem">The category to refresh. If null, all categories will be refreshed.</param>
        public void RefreshCategory(CategoryItemViewModel categoryItem = null)
        {
            if (categoryItem != null)
            {
                try
                {
                    // The finally block resets the flag even if selecting throws, so selection
                    // updates are never left suspended.
                    SuspendSelectionUpdates = true;
                    SelectedCategoryID = categoryItem.ID;
                }
                finally
                {
                    SuspendSelectionUpdates = false;
                }
            }

            // This is raised even when categoryItem is null, so bindings re-read the selection
            // after a full refresh.
            OnPropertyChanged("SelectedCategory");
        }

        /// <summary>
        /// Gets or sets a value indicating whether selection updates are temporarily disabled.
        /// </summary>
        private bool _suspendSelectionUpdates;
        public bool SuspendSelectionUpdates
        {
            get { return _suspendSelectionUpdates; }
            set { SetProperty(ref _suspendSelectionUpdates, value); }
        }


        /// <summary>
        /// Gets or sets the filter to use when searching for captures in the library.
        /// </summary>
        public string SearchFilter
        {
            get
            {
                return _searchFilter;
            }
            set
            {
                SetProperty(ref _searchFilter, value);
            }
        }

        /// <summary>
        /// Gets or sets the capture search results.
        /// </summary>
        public LibraryItemViewModelCollection LibraryResults
        {
            get
            {
                return _libraryResults;
            }
            set
            {
                SetProperty(ref _libraryResults, value);
            }
        }

        /// <summary>
        /// Gets or sets the status of the library store.
        /// </summary>
        public LibraryStoreStatus Status
        {
            get { return _status; }
            set { SetProperty(ref _status, value); }
        }

        /// <summary>
        /// Gets or sets the detailed status of the library store.
        /// </summary>
        public LibraryStoreStatusDetail StatusDetail
        {
            get { return _statusDetail; }
            set { SetProperty(ref _statusDetail, value); }
        }
        /// <summary>
        /// The defaults assume a fully working store until a status is assigned.
        /// </summary>
        LibraryStoreStatus _status = LibraryStoreStatus.EnabledFullFunctionality;
        LibraryStoreStatusDetail _statusDetail = LibraryStoreStatusDetail.EnabledFullFeatures;

        /// <summary>
        /// Gets or sets a value indicating whether the filtered state message should be expanded.
        /// </summary>
        public bool StatusMessageExpanded
        {
            get { return _statusMessageExpanded; }
            set { SetProperty(ref _statusMessageExpanded, value); }
        }
        /// <summary>
        /// The status message starts expanded.
        /// </summary>
        bool _statusMessageExpanded = true;

        /// <summary>
        /// Gets the command to execute when the user wants to get help.
        /// </summary>
        public ICommand GetHelpCommand { get; set; }
        /// <summary>
        /// Gets the command to execute when the user wants to run the troubleshooter.
        /// </summary>
        public ICommand RunTroubleshooterCommand { get; set; }
    }

    [ExcludeFromCodeCoverage]
    public class LibraryItemViewModelCollection : ObservableCollection<LibraryItemViewModel>
    {
        /// <summary>
        /// Gets the list of LibItem objects that were created by the library store for Interop.
        /// </summary>
        public List<LibraryItemInterop> InteropList = new List<LibraryItemInterop>();
    }

    public class LibraryItemInterop: ViewModelBase
    {
        /// <summary>
        /// Gets the file path of the capture.
        /// </summary>
        public string FilePath
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the creation date of the capture file.
        /// </summary>
        public long DateCreated
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the last modified date of the capture file.
        /// </summary>
        public long DateModified
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the file size of the capture.
        /// </summary>
        public long Size
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the width of the capture in pixels.
        /// </summary>
        public int Width
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the height of the capture in pixels.
        /// </summary>
        public int Height
        {
            get;
            protected set;
        }

        /// <summary>
        /// Gets the video duration of the capture in seconds.
        /// </summary>
        public long VideoDuration
        {
            get;
            protected set;
        }
    }

    public static class DateTimeExtensionMethods
    {
        public static long ToFileTimeSafe(this DateTime t)
        {
            try
            {
                // ToFileTimeUtc throws for dates before the file-time epoch (year 1601). Those
                // dates become 0, so 0 can mean either an invalid or an epoch-adjacent date.
                return t.ToFileTimeUtc();
            }
            catch (Exception)
            {
                //If there was a problem getting the FileTimeUtc then just return zero
            }
            return 0;
        }
    }

    /// <summary>
    /// Represent the data of a single capture library item.
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class LibraryItemViewModel: LibraryItemInterop
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryItemViewModel"/> class.
        /// </summary>
        /// <param name="path">The path of the item.</param>
        /// <param name="dateCreated">The date the item was created.</param>
        /// <param name="dateModified">The date the item was modified.</param>
        /// <param name="size">The size of the item in bytes.</param>
        /// <param name="videoDuration">The length of the video in seconds.</param>
        /// <param name="width">The width of the image in pixels.</param>
        /// <param name="height">The height of the image in pixels.</param>
        public LibraryItemViewModel(string path, DateTime dateCreated, DateTime dateModified, long size, long videoDuration, int width, int height)
        {
            FilePath = path;
            // Dates are stored twice: as file-time ticks for interop, and as DateTime values for
            // ToString.
            DateCreated = dateCreated.ToFileTimeSafe();
            DateModified = dateModified.ToFileTimeSafe();
            _dateCreated = dateCreated;
            _dateModified = dateModified;
            Size = size;
            VideoDuration = videoDuration;
            Width = width;
            Height = height;
        }

        private DateTime _dateCreated;
        private DateTime _dateModified;
        
        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Only the file name is shown, not the full path. Dates use the current culture's
            // default format.
            return "Path: " + System.IO.Path.GetFileName(FilePath) + " " + "Created: " + _dateCreated.ToString() + " " + "Modified: " + _dateModified.ToString() + " ";

        }
    }

    /// <summary>
    /// Represents a category item
    /// </summary>
    public abstract class CategoryItemViewModel : ViewModelBase, IComparable
    {
        private int _count;
        private ObservableCollection<CategoryItemViewModel> _children;
        private bool _isSelected;

        /// <summary>
        /// Gets or sets the name of the category.
        /// </summary>
        private string _name = "";
        public virtual string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        /// <summary>
        /// Gets or sets the number of captures contained by this category.
        /// </summary>
        public virtual int Count
        {
            get { return _count; }
            set { SetProperty(ref _count, value); }
        }
        /// <summary>
        /// Gets the search criteria for this category.
        /// </summary>
        public virtual ISearchCriteria SearchCriteria { get; }

        /// <summary>
        /// Gets the unique ID of this category.
        /// </summary>
        public abstract string ID { get; }

        /// <summary>
        /// Gets a value indicating whether this category is a simple grouping category.
        /// </summary>
        public virtual bool IsGroup
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether creating captures tag should be added to this tag.
        /// </summary>
        public virtual bool ShowsResults
        {
            get { return true; }
        }

        /// <summary>
        /// Gets or sets the categories that are a child of this category.
        /// </summary>
        public ObservableCollection<CategoryItemViewModel> Children
        {
            get
            {
                //Initialize it to avoid a XAML issue where the binding fails on the null pointer
                if (_children == null)
                {
                    _children = new ObservableCollection<CategoryItemViewModel>();
                }
                return _children;
            }
            set { SetProperty(ref _children, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this category item is selected.
        /// </summary>
        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set { SetProperty(ref _isSelected, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this category item is expanded.
        /// </summary>
        private bool _isExpanded = true;
        public virtual bool IsExpanded
        {
            get { return _isExpanded; }
            set { SetProperty(ref _isExpanded, value); }
        }

        /// <summary>
        /// Copies updatable values from another category (e.g. Count, Icon, etc).
        /// </summary>
        /// <param name="category">The category to copy from.</param>
        public virtual void CopyUpdatesFrom(CategoryItemViewModel category)
        {
            // The base class copies only Count. Derived classes add their own updatable values.
            Count = category.Count;

        }

        /// <summary>
        /// Categories sort by name; derived categories with an order of their own override this.
        /// </summary>
        public virtual int CompareTo(Object other)
        {
            return string.Compare(Name, (other as CategoryItemViewModel)?.Name, StringComparison.CurrentCulture);
        }

        public virtual SnagitCommonDotNet.Trackerbird.TrackerEvent TrackerEventID
        {
            get
            {
                return SnagitCommonDotNet.Trackerbird.TrackerEvent.Undefined;
            }
        }
    }
}
