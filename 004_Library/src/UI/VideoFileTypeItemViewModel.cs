/*
 * Defines the video category, whose search criteria match the MP4 file type, and reports the
 * video-filter tracking event.
 */
using Library.WindowsSearch;
using SnagitCommonDotNet.Trackerbird;

namespace Library.UI
{
    public sealed class VideoFileTypeItemViewModel : CategoryItemViewModel
    {
        public override ISearchCriteria SearchCriteria => new MediaTypeSearchCriteria(FileType.MP4);
        public override string ID => "VideoFileType";
        public override TrackerEvent TrackerEventID => TrackerEvent.LibraryFilterVideos;
    }
}
