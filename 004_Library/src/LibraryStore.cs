using System;
using System.IO;

namespace Library
{
    /// <summary>
    /// The media library: its folder, the Windows Search index over it, and how well searching
    /// works now. Changing the folder moves it in the index, unless the library is being moved.
    /// </summary>
    public sealed class LibraryStore : ILibraryStore
    {
        private const string MetadataFolderName = ".metadata";
        private readonly ILibraryStoreCrawlScopeManager _crawlScopeManager;
        private string _libraryDirectory = "";
        private string _indexedDirectory = "";
        private bool _enableReindexingOnFolderChange = true;

        public LibraryStore(IDatabase database, ILibraryStoreCrawlScopeManager crawlScopeManager)
        {
            Database = database;
            _crawlScopeManager = crawlScopeManager;
        }

        public event EventHandler StatusChanged;

        public LibraryStoreStatus Status { get; private set; } = LibraryStoreStatus.NotInitialized;
        public LibraryStoreStatusDetail StatusDetail { get; private set; }
        public IDatabase Database { get; }
        public bool IsInitialized => !string.IsNullOrEmpty(_libraryDirectory);
        public bool EnableStatusWatching { get; set; } = true;
        /// <summary>
        /// While off, the folder that was in the index is kept; turned back on, the index moves
        /// from that folder to the current one if they differ.
        /// </summary>
        public bool EnableReindexingOnFolderChange
        {
            get => _enableReindexingOnFolderChange;
            set
            {
                if (_enableReindexingOnFolderChange == value)
                {
                    return;
                }
                _enableReindexingOnFolderChange = value;
                if (!value)
                {
                    _indexedDirectory = _libraryDirectory;
                }
                else if (!string.Equals(_indexedDirectory, _libraryDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    MoveInIndex(_indexedDirectory);
                }
            }
        }

        public bool IsMoving { get; set; }

        /// <summary>The library's own data, a direct child of the library folder (it moves with it).</summary>
        public string LibraryMetadataDirectory => IsInitialized ? Path.Combine(_libraryDirectory, MetadataFolderName) : "";

        public string LibraryDirectory
        {
            get => _libraryDirectory;
            set
            {
                var previous = _libraryDirectory;
                _libraryDirectory = value ?? "";
                if (string.Equals(previous, _libraryDirectory, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
                if (EnableReindexingOnFolderChange && !IsMoving)
                {
                    MoveInIndex(previous);
                }
            }
        }

        private void MoveInIndex(string previous)
        {
            if (!string.IsNullOrEmpty(previous))
            {
                _crawlScopeManager.RemoveFoldersFromIndex(previous);
            }
            if (IsInitialized)
            {
                _crawlScopeManager.AddFoldersToIndex(_libraryDirectory);
            }
        }

        public void ChangeStatus(LibraryStoreStatus status, LibraryStoreStatusDetail detail)
        {
            if (Status == status && StatusDetail == detail)
            {
                return;
            }
            Status = status;
            StatusDetail = detail;
            StatusChanged?.Invoke(this, EventArgs.Empty);
        }

        public ILibraryQuery CreateLibraryQuery() => new WindowsSearch.LibraryQuery(this);
    }
}
