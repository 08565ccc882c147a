/*
 * Lists the media files in the library directory by querying the Windows Search index over OLE DB
 * and, depending on the store's status, by scanning the directory on disk. BuildSqlString turns
 * the keywords and criteria into a SELECT over SYSTEMINDEX limited to the library directory.
 * GetLibrary reads each row into a LibraryItemViewModel, and GetLibraryFiles then adds files the
 * index did not return. The status decides the path: EnabledFullFunctionality uses only the index,
 * and Indeterminate uses both, with a path set to avoid duplicates. Any other status skips the
 * index and goes to the disk scan, which does nothing unless the store reports IsInitialized.
 * Items go either to InteropList or to the collection itself, depending on isInterop.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Library.UI;

namespace Library.WindowsSearch
{
    internal sealed class LibraryQuery : ILibraryQuery
    {
        public LibraryQuery(ILibraryStore libraryStore)
        {
            _libraryStore = libraryStore;
        }

        // Method for when we want to know if the library has any records even if none are returned
        public async Task<bool> GetLibraryHasRecordsAsync(string searchKeywords, ISearchCriteria searchCriteria, CancellationToken cancellationToken, bool isInterop)
        {
            // Only one row with a non-null item URL is needed, so the loop returns true on the
            // first such row and the using block disposes the reader. Rows with a null URL are
            // skipped. A NotInitialized status or an empty result gives false, and this check
            // never falls back to the disk scan.
            if (_libraryStore.Status != LibraryStoreStatus.NotInitialized)
            {
                OleDbCommand command = _libraryStore.Database.Query(BuildSqlString(searchKeywords, searchCriteria));
                using (DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    int columnItemUrl = reader.GetOrdinal(Properties.ItemUrl);
                    while (await reader.ReadAsync(cancellationToken))
                    {
                        if (!reader.IsDBNull(columnItemUrl))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public async Task<LibraryItemViewModelCollection> GetLibraryAsync(string searchKeywords, ISearchCriteria searchCriteria, CancellationToken cancellationToken, bool isInterop)
        {
            // Task.Run moves the whole read off the caller's thread, including the synchronous
            // directory scan in GetLibraryFiles. Awaiting the task returned by the async lambda
            // unwraps it, so callers get the collection itself.
            var result = await Task.Run(() => GetLibrary(searchKeywords, searchCriteria, cancellationToken,isInterop));
            return result;
        }

        private async Task<LibraryItemViewModelCollection> GetLibrary(string searchKeywords, ISearchCriteria searchCriteria, CancellationToken cancellationToken, bool isInterop)
        {
            var libraryCollection = new LibraryItemViewModelCollection();
            // The set of full paths taken from the index exists only in the Indeterminate status,
            // where the disk scan also runs. It is case-insensitive, so C:\Lib\a.mp4 from the
            // index keeps C:\lib\A.MP4 from being added again by the scan. In any other status it
            // stays null, and IsAlreadyAdded treats every file as new.
            var filesAdded = _libraryStore.Status == LibraryStoreStatus.Indeterminate ? new HashSet<string>(System.StringComparer.OrdinalIgnoreCase) : null;

            if (_libraryStore.Status == LibraryStoreStatus.EnabledFullFunctionality ||
                _libraryStore.Status == LibraryStoreStatus.Indeterminate)
            {
                if (_libraryStore.Status != LibraryStoreStatus.NotInitialized)
                {
                    OleDbCommand command = _libraryStore.Database.Query(BuildSqlString(searchKeywords, searchCriteria));
                    using (DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                    {
                        // Ordinals are looked up once by property name, so the column order in
                        // BuildSqlString's SELECT list need not match the order here. Each name
                        // must still be selected there, or GetOrdinal throws.
                        int columnItemUrl = reader.GetOrdinal(Properties.ItemUrl);
                        int columnDateCreated = reader.GetOrdinal(Properties.DateCreated);
                        int columnDateEncoded = reader.GetOrdinal(Properties.DateEncoded);
                        int columnDateModified = reader.GetOrdinal(Properties.DateModified);
                        int columnVideoDuration = reader.GetOrdinal(Properties.VideoDuration);
                        int columnVideoWidth = reader.GetOrdinal(Properties.VideoFrameWidth);
                        int columnVideoHeight = reader.GetOrdinal(Properties.VideoFrameHeight);
                        int columnSize = reader.GetOrdinal(Properties.Size);

                        while (await reader.ReadAsync(cancellationToken))
                        {
                            // Rows without an item URL are dropped because the path is what
                            // identifies an item.
                            if (!reader.IsDBNull(columnItemUrl))
                            {
                                // The path made from the index URL is also what goes into
                                // filesAdded, so the disk scan compares against the same form.
                                var file = WindowsSearchSqlHelper.ItemPathFromUrl(reader.GetString(columnItemUrl));
                                var timeStampModified = System.DateTime.MinValue;
                                var timeStampCreated = System.DateTime.MinValue;
                                // The creation time prefers the media encoded date and falls back
                                // to the file creation date only when the encoded date is null.
                                // With neither, it stays DateTime.MinValue. Both are converted to
                                // local time to match the FileInfo times used by the disk scan.
                                if (reader.IsDBNull(columnDateEncoded))
                                {
                                    if (!reader.IsDBNull(columnDateCreated))
                                    {
                                        timeStampCreated = reader.GetDateTime(columnDateCreated);
                                        timeStampCreated = timeStampCreated.ToLocalTime();
                                    }
                                }
                                else
                                {
                                    if (!reader.IsDBNull(columnDateEncoded))
                                    {
                                        timeStampCreated = reader.GetDateTime(columnDateEncoded);
                                        timeStampCreated = timeStampCreated.ToLocalTime();
                                    }
                                }

                                if (!reader.IsDBNull(columnDateModified))
                                {
                                    timeStampModified = reader.GetDateTime(columnDateModified);
                                    timeStampModified = timeStampModified.ToLocalTime();
                                }

                                // Size comes back as a decimal and is truncated to long; a null
                                // size gives 0.
                                var fileSize = 0L;
                                if (!reader.IsDBNull(columnSize))
                                {
                                    fileSize = (long)reader.GetDecimal(columnSize);
                                }

                                var duration = 0L;
                                if (!reader.IsDBNull(columnVideoDuration))
                                {
                                    // duration is really hecto-nanoseconds
                                    // we want to convert it to milliseconds so we can use it easily later
                                    var hectonanosecond = reader.GetDecimal(columnVideoDuration);
                                    // Decimal division followed by the cast truncates: 50,000,000
                                    // units / 10000 gives 5000 ms, and 12,345 units gives 1 ms. A
                                    // null duration leaves 0.
                                    duration = (long)(hectonanosecond / 10000);
                                }

                                // -1 marks an unknown width or height, the same value the disk
                                // scan uses for every item.
                                var videoWidth = -1;
                                if (!reader.IsDBNull(columnVideoWidth))
                                {
                                    videoWidth = reader.GetInt32(columnVideoWidth);
                                }

                                var videoHeight = -1;
                                if (!reader.IsDBNull(columnVideoHeight))
                                {
                                    videoHeight = reader.GetInt32(columnVideoHeight);
                                }

                                var item = new LibraryItemViewModel(file, timeStampCreated, timeStampModified, fileSize, duration, videoWidth, videoHeight);
                                // Recording the path here lets the later disk scan skip this file;
                                // the null-conditional call does nothing when filesAdded is null.
                                filesAdded?.Add(file);
                                if(isInterop)
                                {
                                    libraryCollection.InteropList.Add(item);
                                }
                                else
                                {
                                    libraryCollection.Add(item);
                                }
                            }
                        }
                    }
                }
            }

            // The disk scan supplies files the index cannot, so it is attempted for every status
            // except full functionality.
            if (_libraryStore.Status != LibraryStoreStatus.EnabledFullFunctionality)
            {
                GetLibraryFiles(libraryCollection, searchKeywords, searchCriteria, cancellationToken, filesAdded, isInterop);
            }

            return libraryCollection;
        }

        /// <summary>
        /// Splits on spaces only and drops empty entries, so "a  b " gives ["a", "b"]. Null or
        /// empty input gives an empty array, which MatchesAllKeywords treats as matching
        /// everything.
        /// </summary>
        private static string[] WordsFromString(string wordString)
        {
            if (string.IsNullOrEmpty(wordString))
            {
                return new string[0];
            }
            var delimiters = new[] { ' ' };
            return wordString.Split(delimiters, System.StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>
        /// Each search word must be a prefix of some word in the lowercased content. Keywords
        /// ["sum", "clip"] match "Summer clip.mp4" because "summer" starts with "sum" and
        /// "clip.mp4" starts with "clip". The search words arrive already lowercased from
        /// GetLibraryFiles, and an empty list always matches.
        /// </summary>
        private static bool MatchesAllKeywords(string[] searchWords, string content)
        {
            if (searchWords.Length > 0)
            {
                var contentWords = WordsFromString(content.ToLower());
                return searchWords.All(searchWord => contentWords.Any(contentWord => contentWord.StartsWith(searchWord)));
            }
            return true;
        }

        /// <summary>
        /// A null set means no index results are being tracked, so nothing counts as a duplicate.
        /// </summary>
        private static bool IsAlreadyAdded(HashSet<string> filesAdded, string file)
        {
            if (filesAdded == null)
            {
                return false;
            }
            return filesAdded.Contains(file);
        }

        private void GetLibraryFiles(LibraryItemViewModelCollection libraryCollection, string searchKeywords, ISearchCriteria searchCriteria, CancellationToken cancellationToken, HashSet<string> filesAdded, bool isInterop)
        {
            // Without an initialized store, the collection is left exactly as the index query
            // built it.
            if (!_libraryStore.IsInitialized)
            {
                return;
            }

            try
            {
                FileType[] fileTypes = null;
                // Only media-type criteria carry extensions to filter on. A null criteria or a
                // TagSearchCriteria fails this test and adds no scanned files.
                if (searchCriteria is IMediaTypeSearchCriteria mediaTypeSearchCriteria)
                {
                    fileTypes = mediaTypeSearchCriteria.FileTypes;
                }
                else
                {
                    // Unknown file type specified in search criteria, return and just return Windows Search results.
                    return;
                }
                // EnumerateFiles with no arguments reads only the top level of the library
                // directory, not its subfolders.
                var directory = new DirectoryInfo(_libraryStore.LibraryDirectory);
                var searchKeywordsList = WordsFromString(searchKeywords.ToLower());
                // The filter is lazy, so each file is tested as the foreach pulls it. A file is
                // kept only if all three hold: its lowercased extension equals some FileType
                // extension, its full path is not in filesAdded, and its name contains every
                // keyword as a word prefix. The comparison is exact, so a FileType.Extension
                // matches only if it is lowercase and carries the leading dot, as
                // FileInfo.Extension does.
                var files = directory.EnumerateFiles().Where(f =>
                    fileTypes.Any(extension => extension.Extension == f.Extension.ToLower()) &&
                    !IsAlreadyAdded(filesAdded, f.FullName) &&
                    MatchesAllKeywords(searchKeywordsList, f.Name));
                
                foreach (var file in files)
                {
                    // The scan has no media metadata, so duration is 0 and dimensions are -1.
                    // Times are local, as for index items.
                    var item = new LibraryItemViewModel(file.FullName, file.CreationTime, file.LastWriteTime, file.Length, 0, -1, -1);
                    if(isInterop)
                    {
                        libraryCollection.InteropList.Add(item);
                    }
                    else
                    {
                        libraryCollection.Add(item);
                    }
                }
            }
            catch (System.Exception)
            {

            }
        }

        /// <summary>
        /// Collects WHERE conditions in a fixed order for BuildWhereClause to join. A CONTAINS over
        /// all columns comes first, only when there are keywords. The criteria's own SQL follows,
        /// only when it is non-empty. The library directory restriction is always last, so a query
        /// with no keywords and null criteria still covers just the library.
        /// </summary>
        private string BuildSqlString(string searchKeywords, ISearchCriteria searchCriteria)
        {
            var keywordString = "";

            // An empty separator array makes Split break on any whitespace, unlike
            // WordsFromString, which splits on spaces only, so a tab also separates keywords here.
            var searchWords = searchKeywords.Split(new char[0], System.StringSplitOptions.RemoveEmptyEntries);
            var wordString = WindowsSearchSqlHelper.BuildWordString(searchWords);
            if (searchWords.Length > 0)
            {
                keywordString = "CONTAINS( *, " + wordString + " )";
            }
            
            var searchString = "";
            if(searchCriteria != null)
            {
                searchString = searchCriteria.GetWhereSql();
            }

            var whereStringList = new List<string> { };
            if (!string.IsNullOrEmpty(keywordString))
            {
                whereStringList.Add(keywordString);
            }
            if (!string.IsNullOrEmpty(searchString))
            {
                whereStringList.Add(searchString);
            }
            whereStringList.Add(WindowsSearchSqlHelper.BuildDirectoryString(_libraryStore.LibraryDirectory));

            var whereClause = WindowsSearchSqlHelper.BuildWhereClause(whereStringList);

            // Every property GetLibrary looks up with GetOrdinal must appear in this list, because
            // the reader finds columns by these names.
            return "SELECT " +
                        Properties.ItemUrl + ", " +
                        Properties.DateCreated + ", " +
                        Properties.DateEncoded + ", " +
                        Properties.DateModified + ", " +
                        Properties.Size + ", " +
                        Properties.VideoDuration + ", " +
                        Properties.VideoFrameWidth + ", " +
                        Properties.VideoFrameHeight +
                    " FROM " + QueryConstants.SystemIndex + " " +
                    whereClause;
        }

        private readonly ILibraryStore _libraryStore;
    }
}
