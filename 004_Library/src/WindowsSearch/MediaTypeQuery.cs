/*
 * Counts the library's indexed files per media type and builds a year, month and day tree of their
 * encoded dates. BuildSqlString asks the index for a GROUP ON over file extension, limited to all
 * known file types in the library directory. GetTypes walks each extension group and its nested
 * rows, counts the files and files each dated one under its year, month and day. Dictionaries find
 * existing tree nodes by key, while the sorted collections hold the tree that is returned.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Common;
using System.Data.OleDb;
using System.Threading;
using System.Threading.Tasks;
using Library.UI;

namespace Library.WindowsSearch
{
    internal sealed class MediaTypeQuery : IMediaTypeQuery
    {
        public MediaTypeQuery(ILibraryStore libraryStore)
        {
            _libraryStore = libraryStore;
        }
        public async Task<(AllFileTypeItemViewModel allItem, ImageFileTypeItemViewModel imageItem, VideoFileTypeItemViewModel videoItem, IList<YearItemViewModel> yearItems)> GetTypesAsync(CancellationToken cancellationToken)
        {
            // Task.Run puts the whole query on a thread-pool thread, and awaiting unwraps the
            // inner task so the caller gets the tuple itself.
            var types = await Task.Run(() => GetTypes(cancellationToken));
            return types;
        }

        private async Task<(AllFileTypeItemViewModel allItem, ImageFileTypeItemViewModel imageItem, VideoFileTypeItemViewModel videoItem, IList<YearItemViewModel> yearItems)> GetTypes(CancellationToken cancellationToken)
        {
            var allItem = new AllFileTypeItemViewModel();
            var imageItem = new ImageFileTypeItemViewModel();
            var videoItem = new VideoFileTypeItemViewModel();

            // years is the root of the returned date tree. The dictionaries index the same node
            // objects by year, by (year, month) and by (year, month, day), so each node is created
            // once and later rows only raise its Count.
            var years = new ObservableCollection<YearItemViewModel>();
            var yearsDict = new Dictionary<int, YearItemViewModel>();
            var monthsDict = new Dictionary<(int, int), MonthItemViewModel>();
            var daysDict = new Dictionary<(int, int, int), DayItemViewModel>();

            if (_libraryStore.Status != LibraryStoreStatus.NotInitialized)
            {
                OleDbCommand command = _libraryStore.Database.Query(BuildSqlString());
                using (DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    int columnFileExtension = reader.GetOrdinal(Properties.FileExtension);
                    // Each group row carries its member rows in this nested column, which GetData
                    // opens as a separate reader.
                    int columnSubRows = reader.GetOrdinal(QueryConstants.HierachicalRows);

                    while (await reader.ReadAsync(cancellationToken))
                    {
                        //get how many of each extension
                        var fileExt = "";
                        var validExt = false;
                        if (!reader.IsDBNull(columnFileExtension))
                        {
                            fileExt = reader.GetString(columnFileExtension);
                            validExt = true;
                        }

                        // count is the number of member rows in this extension group, and it
                        // includes rows that have no date.
                        var count = 0;
                        if (!reader.IsDBNull(columnSubRows))
                        {
                            using (DbDataReader subRowReader = reader.GetData(columnSubRows))
                            {
                                int columnDateEncoded = subRowReader.GetOrdinal(Properties.DateEncoded);
                                while (await subRowReader.ReadAsync(cancellationToken))
                                {
                                    count++;

                                    // Get creation date if available
                                    var timeStampCreated = DateTime.MinValue;
                                    // Files without an encoded date still count toward the type
                                    // totals but get no place in the date tree.
                                    if (!subRowReader.IsDBNull(columnDateEncoded))
                                    {
                                        try
                                        {
                                            timeStampCreated = subRowReader.GetDateTime(columnDateEncoded);
                                            timeStampCreated = timeStampCreated.ToLocalTime();

                                            //Build fromDate and toDate filter options
                                            var year = timeStampCreated.Year;
                                            var month = timeStampCreated.Month;
                                            var day = timeStampCreated.Day;

                                            //do Out for years
                                            YearItemViewModel yearItem = default;
                                            // On the first sight of a year, a node is created and
                                            // inserted into years in sorted position. After that,
                                            // the year, its month and its day each gain one per
                                            // dated file.
                                            if (!yearsDict.TryGetValue(year, out yearItem))
                                            {
                                                yearItem = new YearItemViewModel(year);
                                                years.AddSorted(yearItem);
                                                yearsDict[year] = yearItem;
                                            }
                                            yearItem.Count++;

                                            //do Out for months
                                            MonthItemViewModel monthItem = default;
                                            // Months are keyed by (year, month) rather than by
                                            // month alone, so the same month in two years gets a
                                            // separate node under each year.
                                            if (!monthsDict.TryGetValue((year, month), out monthItem))
                                            {
                                                monthItem = new MonthItemViewModel(year, month);
                                                yearItem.Children.AddSorted(monthItem);
                                                monthsDict[(year, month)] = monthItem;
                                            }
                                            monthItem.Count++;

                                            //do Out for days
                                            DayItemViewModel dayItem = default;
                                            if (!daysDict.TryGetValue((year, month, day), out dayItem))
                                            {
                                                dayItem = new DayItemViewModel(year, month, day);
                                                monthItem.Children.AddSorted(dayItem);
                                                daysDict[(year, month, day)] = dayItem;
                                            }
                                            dayItem.Count++;
                                        }
                                        catch (Exception)
                                        {
                                        }
                                    }
                                }
                            }
                        }

                        // Counts are added only when the group's extension is non-null. MP4 adds
                        // to video and SNAGX adds to image. Any type FromString recognizes adds to
                        // the all-items total, and a null result from FromString adds to nothing.
                        if (validExt)
                        {
                            var thisExt = FileType.FromString(fileExt);
                            if (thisExt == FileType.MP4)
                            {
                                videoItem.Count += count;
                            }
                            else if (thisExt == FileType.SNAGX)
                            {
                                imageItem.Count += count;
                            }

                            if (thisExt != null)
                            {
                                allItem.Count += count;
                            }
                        }
                    }
                }
            }

            return (allItem, imageItem, videoItem, years);
        }

        /// <summary>
        /// The result reads GROUP ON SYSTEM.FILEEXTENSION OVER( SELECT SYSTEM.ITEMURL,
        /// SYSTEM.FILEEXTENSION, SYSTEM.MEDIA.DATEENCODED FROM SYSTEMINDEX &lt;where&gt; ). Each
        /// result row is therefore one extension, with its files in the Chapter column. DateEncoded
        /// must stay in the inner SELECT because the sub-row reader looks it up by name.
        /// </summary>
        private string BuildSqlString()
        {
            // SQL language reference here: http://msdn.microsoft.com/en-us/library/office/ee556306.aspx
            // and here http://technet.microsoft.com/en-us/library/cc879102.aspx
            var extensionString = WindowsSearchSqlHelper.BuildFileTypeString(FileType.All);
            var directoryString = WindowsSearchSqlHelper.BuildDirectoryString(_libraryStore.LibraryDirectory);
            var whereClause =  WindowsSearchSqlHelper.BuildWhereClause(new[] { extensionString, directoryString });

            var returnString = "GROUP ON " + Properties.FileExtension + " OVER( " +
                                  "SELECT " + Properties.ItemUrl + ", " + Properties.FileExtension + ", " + Properties.DateEncoded + " " +
                                  "FROM " + QueryConstants.SystemIndex + " " +
                                  whereClause + " )";

            return returnString;
        }

        private readonly ILibraryStore _libraryStore;
    }
}
