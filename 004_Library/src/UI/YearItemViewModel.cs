/*
 * Represents a top-level year group node that starts collapsed. It filters by year alone and lists
 * higher year numbers first.
 */
using Library.WindowsSearch;
using SnagitCommonDotNet.Trackerbird;

namespace Library.UI
{
    public class YearItemViewModel : CategoryItemViewModel
    {
        private int _year;

        public YearItemViewModel(int year)
        {
            _year = year;
            // The display name is the year number as plain text, with no culture formatting.
            Name = $"{year}";
            IsExpanded = false;
        }

        /// <inheritdoc />
        public override bool IsGroup => true;

        ////Note: should be kind of item : year

        public override string ID { get => $"Date:{_year}"; }

        public override ISearchCriteria SearchCriteria => new DateSearchCriteria(_year);

        /// <inheritdoc />
        public override int CompareTo(object other)
        {
            if (other is YearItemViewModel year)
            {
                // The comparison is reversed: this year 10 against year 20 gives 20.CompareTo(10),
                // which is positive, so 20 sorts first.
                return year._year.CompareTo(_year); // sort newest year first
            }

            return base.CompareTo(other);
        }

        public override TrackerEvent TrackerEventID => TrackerEvent.LibraryFilterYear;
    }
}
