/*
 * Represents a month group node that starts collapsed. It filters by year and month, and sorts
 * higher month numbers first.
 */
using System;
using System.Globalization;
using Library.WindowsSearch;
using SnagitCommonDotNet.Trackerbird;

namespace Library.UI
{
    public class MonthItemViewModel : CategoryItemViewModel
    {
        private int _year;
        private int _month;
        public MonthItemViewModel(int year, int month)
        {
            _year = year;
            _month = month;
            // The localized name comes from the current culture, and GetMonthName throws for a
            // month outside 1 to 13.
            Name = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(_month) ?? "";
            IsExpanded = false;
        }

        public override bool IsGroup => true;

        ////Note: should be kind of item : year/month

        public override string ID { get => $"Date:{_year}:{_month}"; }
        public override ISearchCriteria SearchCriteria => new DateSearchCriteria(_year, _month);
        /// <inheritdoc />
        public override int CompareTo(object other)
        {
            if (other is MonthItemViewModel month)
            {
                // The comparison is reversed: this month 3 against month 11 returns a positive
                // result, so 11 sorts first. The year is not compared.
                return month._month.CompareTo(_month);// sort largest month number first
            }

            return base.CompareTo(other);
        }

        public override TrackerEvent TrackerEventID => TrackerEvent.LibraryFilterMonth;
    }
}
