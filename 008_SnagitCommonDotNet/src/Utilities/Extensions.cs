using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace SnagitCommonDotNet.Utilities
{
    public static class Directory
    {
        /// <summary>
        /// A UNC path (\\server\share or //server/share) or a path on a network drive.
        /// </summary>
        public static bool PathIsNetworkPath(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }
            if (path.StartsWith(@"\\") || path.StartsWith("//"))
            {
                return true;
            }
            var root = System.IO.Path.GetPathRoot(path);
            return !string.IsNullOrEmpty(root) && root != "/" && new System.IO.DriveInfo(root).DriveType == System.IO.DriveType.Network;
        }
    }

    public static class StringExtensions
    {
        public static string TrimBackslash(this string path) => path?.TrimEnd('\\');
    }

    public static class EnumerableExtensions
    {
        /// <summary>The first item that matches, if any.</summary>
        public static bool IfAnyGetFirst<T>(this IEnumerable<T> items, Func<T, bool> predicate, out T first)
        {
            foreach (var item in items.Where(predicate))
            {
                first = item;
                return true;
            }
            first = default(T);
            return false;
        }
    }
}

namespace SnagitCommonDotNet.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>The long date with abbreviated day and month names, e.g. "Sun, Dec 13, 2026".</summary>
        public static string ToAbbreviatedLongDate(this DateTime date)
        {
            var pattern = CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern.Replace("dddd", "ddd").Replace("MMMM", "MMM");
            return date.ToString(pattern, CultureInfo.CurrentCulture);
        }
    }
}
