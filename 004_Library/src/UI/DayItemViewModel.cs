/*
 * Represents one day node in the date hierarchy. It filters by year, month and day, and sorts
 * later days before earlier ones.
 */
using System;
using Library.WindowsSearch;
using SnagitCommonDotNet.Extensions;
using SnagitCommonDotNet.Trackerbird;

namespace Library.UI
{
    public class DayItemViewModel : CategoryItemViewModel
    {
        private int _year;
        private int _month;
        private int _day;

        public DayItemViewModel(int year, int month, int day)
        {
            _year = year;
            _month = month;
            _day = day;
            // The plain day number is the fallback name; for example, month 2 with day 31 keeps
            // the name "31".
            var name = string.Format("{0}", day);

            try
            {
                // DateTime throws for out-of-range parts, and the catch below keeps the fallback
                // name.
                var date = new DateTime(_year, _month, _day);
                name = date.ToAbbreviatedLongDate() ?? "";
            }
            catch (Exception)
            {
                // Invalid data.  This is ok just leave the name as the day.
            }

            Name = name;
        }

        //Note: should be kind of item : year/month/date
        public override string ID { get => $"Date:{_year}:{_month}:{_day}"; }
        public override ISearchCriteria SearchCriteria => new DateSearchCriteria(_year, _month, _day);

        /// <inheritdoc />
        public override int CompareTo(object other)
        {
            if (other is DayItemViewModel day)
            {
                // The other item's day is compared against this one, which reverses the order:
                // this day 5 against day 12 gives a positive result, so 12 sorts first. Only the
                // day number is compared.
                return day._day.CompareTo(_day);// reverse sort so newest is first
            }

            // Items of any other type fall back to the base ordering.
            return base.CompareTo(other);
        }

        public override TrackerEvent TrackerEventID => TrackerEvent.LibraryFilterDay;
    }
}
