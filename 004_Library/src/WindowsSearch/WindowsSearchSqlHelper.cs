using System;
using System.Collections.Generic;
using System.Globalization;

namespace Library.WindowsSearch
{
    internal static class WindowsSearchSqlHelper
    {
        /// <summary>
        /// Returns the local path, empty on failure.
        /// </summary>
        /// <returns>local path if valid, string.empty if can't convert</returns>
        public static string ItemPathFromUrl(string fileUrl)
        {
            try
            {
                //Because these are file urls we must delimit certain characters that would otherwise break the uri such
                //as # (letters which need to be delimited are fine. EscapeUriString doesn't do enough here...
                var delimitedUrl = Uri.EscapeUriString(fileUrl);

                //various characters that need additional delimiting
                delimitedUrl = delimitedUrl.Replace("#", "%23");

                var localPath = new Uri(delimitedUrl).LocalPath;
                return localPath;
            }
            catch (Exception)
            {
                // Any malformed URL, including null input, gives an empty string rather than an
                // exception.
                return string.Empty;
            }
        }

        /// <summary>
        /// Turns a straight string into a quoted ready for sql 'some string'
        /// </summary>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static string SqlString(string sql)
        {
            // Doubling single quotes keeps them inside the quoted literal, so O'Neil becomes
            // 'O''Neil'.
            sql = sql.Replace("'", "''");
            // A hash is wrapped in brackets, so a#b becomes 'a[#]b'.
            sql = sql.Replace("#", "[#]"); //Documentation does not identify a scheme for escaping hash '#' in adsql.  This works.
            return "'" + sql + "'";
        }
        /// <summary>
        /// Builds a word string for ASDASI
        /// </summary>
        /// <param name="words"></param>
        /// <returns>Word string for ASDASO</returns>
        public static string BuildWordString(string[] words)
        {
            const string Quote = "\"";
            const string And = " AND ";

            // ReSharper disable once InconsistentNaming
            var sql = "";

            //Classic string building
            for (var i = 0; i < words.Length; i++)
            {
                // Each word becomes a quoted prefix term, so cat turns into "cat*".
                var s = $@"{Quote}{words[i]}*{Quote}";

                sql += s;
                if (i < words.Length - 1)
                {
                    sql += And;
                }
            }
            // For words {a, b} this returns '"a*" AND "b*"'; an empty array gives ''.
            return SqlString(sql);
        }

        /// <summary>
        /// Builds a proper where clause
        /// </summary>
        /// <param name="clauses"></param>
        /// <returns>Correct sql query.</returns>
        public static string BuildWhereClause(IList<string> clauses)
        {
            const string Where = "WHERE ";
            const string And = " AND ";

            //always need where if we have anmy clauses
            //ReSharper disable once InconsistentNaming
            var sql = (clauses.Count > 0) ? Where : "";

            // An empty clause adds no AND after itself, but a non-empty clause followed by an
            // empty last clause leaves a trailing AND.
            for (var i = 0; i < clauses.Count; i++)
            {
                sql += clauses[i];

                //add and only if there is another entry, and we aren't null
                if (!string.IsNullOrEmpty(clauses[i]) && i < clauses.Count - 1)
                {
                    sql += And;
                }
            }

            return sql;
        }

        public static string BuildFileTypeString(FileType[] fileTypes)
        {
            const string Query = Properties.FileExtension;
            const string Or = " OR ";

            var sql = "";

            // For {.png, .mp4} this builds (SYSTEM.FILEEXTENSION='.png' OR
            // SYSTEM.FILEEXTENSION='.mp4'); an empty array gives ().
            for (var i = 0; i < fileTypes.Length; i++)
            {
                var type = fileTypes[i];
                var orStr = "";
                if (i != fileTypes.Length - 1)
                {
                    orStr = Or;
                }
                sql += $"{Query}={SqlString(type.Extension)}{orStr}";
            }

            sql = "(" + sql + ")";
            return sql;
        }

        public static string BuildDirectoryString(string directory)
        {
            const string Query = QueryConstants.Directory;

            return $@"{Query}={SqlString(directory)}";
        }

        //Formatting from https://msdn.microsoft.com/en-us/library/windows/desktop/bb231292(v=vs.85).aspx
        //We need to convert the date into UTC, then change format.

        /// <summary>
        /// Converts our date into a string that the windows search interface likes.
        /// </summary>
        /// <param name="dateTime">Regular date-time.</param>
        /// <returns>string representation in a format windows search can handle</returns>
        public static string ToDateString(DateTime dateTime)
        {
            // Local times are shifted to UTC; a value whose Kind is already Utc stays the same.
            var convertedUtcTime = dateTime.ToUniversalTime();
            // The invariant culture keeps the slashes and the 24-hour clock whatever the user's
            // locale is.
            var dateString = convertedUtcTime.ToString("yyyy/MM/dd HH:mm:ss", CultureInfo.InvariantCulture);
            return dateString;
        }
    }
}
