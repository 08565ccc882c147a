/*
 * Defines the unfiltered file-type category, whose search criteria match every file type through
 * FileType.All.
 */
using Library.WindowsSearch;
using SnagitCommonDotNet.Trackerbird;

namespace Library.UI
{
    public sealed class AllFileTypeItemViewModel : CategoryItemViewModel
    {
        public override ISearchCriteria SearchCriteria => new MediaTypeSearchCriteria(FileType.All);
        public override string ID => "AllFileType";
    }
}
