/*
 * Defines a per-application filter node that searches by the App tag prefix and the item's Name.
 */
using Library.WindowsSearch;
using SnagitCommonDotNet.Trackerbird;

namespace Library.UI
{
    public sealed class ApplicationItemViewModel : TagItemViewModel
    {
        public override TagPrefix Prefix => TagPrefix.App;

        public override ISearchCriteria SearchCriteria => new TagSearchCriteria(Prefix, Name);
        /// <summary>
        /// The Name is part of the ID, so each application gets its own ID.
        /// </summary>
        public override string ID => $"Application:{Name}";

        public override TrackerEvent TrackerEventID => TrackerEvent.LibraryFilterApplication;
    }
}
