/*
 * Defines the image category, whose search criteria match only the SNAGX file type, and reports
 * the image-filter tracking event.
 */
using Library.WindowsSearch;
using SnagitCommonDotNet.Trackerbird;

namespace Library.UI
{
    public sealed class ImageFileTypeItemViewModel : CategoryItemViewModel
    {
        public override ISearchCriteria SearchCriteria => new MediaTypeSearchCriteria(new[] { FileType.SNAGX });
        public override string ID => "ImageFileType";
        public override TrackerEvent TrackerEventID => TrackerEvent.LibraryFilterImages;
    }
}
