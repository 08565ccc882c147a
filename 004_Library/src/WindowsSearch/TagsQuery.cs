/*
 * Builds the tag filter groups by asking the index for a GROUP ON over keywords and counting the
 * files under each keyword. TagPrefix splits each keyword into its kind and bare name. The bare
 * name is then placed, with its file count, under the application, website or plain tag group. The
 * query is limited to all known file types in the library directory. While the store is
 * NotInitialized, nothing is queried and three empty groups are returned.
 */
using System;
using System.Data.Common;
using System.Data.OleDb;
using System.Threading;
using System.Threading.Tasks;
using Library.UI;

namespace Library.WindowsSearch
{
    internal sealed class TagsQuery : ITagsQuery
    {
        public TagsQuery(ILibraryStore libraryStore)
        {
            _libraryStore = libraryStore;
        }
        public async Task<(ApplicationGroupItemViewModel appGroup, WebSiteGroupItemViewModel websiteGroup, TagGroupItemViewModel tagGroup)> GetTagsAsync(CancellationToken cancellationToken)
        {
            // Runs the query off the caller's thread; awaiting the task returned by the async
            // lambda yields the tuple itself.
            var tags = await Task.Run(() => GetTags(cancellationToken));
            return tags;
        }

        private async Task<(ApplicationGroupItemViewModel appGroup, WebSiteGroupItemViewModel websiteGroup, TagGroupItemViewModel tagGroup)> GetTags(CancellationToken cancellationToken)
        {
            var appGroup = new ApplicationGroupItemViewModel();
            var websiteGroup = new WebSiteGroupItemViewModel();
            var tagGroup = new TagGroupItemViewModel();
            if (_libraryStore.Status != LibraryStoreStatus.NotInitialized)
            {
                OleDbCommand command = _libraryStore.Database.Query(BuildSqlString());
                using (DbDataReader reader = await command.ExecuteReaderAsync(cancellationToken))
                {
                    // Each group row holds one keyword value in the keywords column and that
                    // keyword's files in the nested Chapter column.
                    int columnKeywords = reader.GetOrdinal(Properties.Keywords);
                    int columnSubRows = reader.GetOrdinal(QueryConstants.HierachicalRows);

                    while (await reader.ReadAsync(cancellationToken))
                    {
                        //get how many with this tag
                        var tag = "";
                        var validTag = false;
                        if (!reader.IsDBNull(columnKeywords)) //only do stuff if we got the data
                        {
                            tag = reader.GetString(columnKeywords);
                            validTag = true;
                        }

                        // count is just the number of nested rows; their columns are never read,
                        // which is why the inner SELECT asks only for the display path.
                        var count = 0;
                        if (!reader.IsDBNull(columnSubRows))
                        {
                            using (DbDataReader subRowReader = reader.GetData(columnSubRows))
                            {
                                while (await subRowReader.ReadAsync(cancellationToken))
                                {
                                    count++;
                                }
                            }
                        } 

                        // A group whose keyword is null is counted but skipped here, so its files
                        // add to no group.
                        if (validTag)
                        {
                            // parse the tag and see what "kind" of tag it is.
                            // These are seperated by a prefix before we strip the prefix off the object.
                            var thisPrefix = TagPrefix.FromString(tag, out var strippedTag);
                            if (thisPrefix == TagPrefix.App)
                            {
                                var entry = new ApplicationItemViewModel { Count = count, Name = strippedTag };
                                appGroup.Children.Add(entry);
                            }
                            else if (thisPrefix == TagPrefix.Web)
                            {
                                var entry = new WebSiteItemViewModel () { Count = count, Name = strippedTag };
                                websiteGroup.Children.Add(entry);
                            }
                            else if (thisPrefix == TagPrefix.None)
                            {
                                var entry = new TagItemViewModel() { Count = count, Name = strippedTag };
                                tagGroup.Children.Add(entry);
                            }
                        }
                    }
                }
            }

            return (appGroup, websiteGroup, tagGroup);
        }

        public string BuildSqlString()
        {
            // SQL language reference here: http://msdn.microsoft.com/en-us/library/office/ee556306.aspx
            // and here http://technet.microsoft.com/en-us/library/cc879102.aspx
            var extensionString = WindowsSearchSqlHelper.BuildFileTypeString(FileType.All);
            var directoryString = WindowsSearchSqlHelper.BuildDirectoryString(_libraryStore.LibraryDirectory);
            var whereClause = WindowsSearchSqlHelper.BuildWhereClause(new[] { extensionString, directoryString });

            // The result reads GROUP ON SYSTEM.KEYWORDS OVER( SELECT SYSTEM.ITEMPATHDISPLAY FROM
            // SYSTEMINDEX <where> ).
            var returnString =    "GROUP ON " + Properties.Keywords + " OVER( " +
                                  "SELECT " + Properties.ItemPathDisplay + " " +
                                  "FROM " + QueryConstants.SystemIndex + " " +
                                  whereClause + " )";

            return returnString;
        }

        private readonly ILibraryStore _libraryStore;
    }
}
