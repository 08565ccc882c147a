/*
 * Server answer to an update check. It holds the offered and current versions and release notes,
 * plus internal fields for the download link, expected hash and product. DownloadSettings requires
 * those internal fields before a download can start.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    public class UpdateResponse
    {
        public Version NextVersion { get; set; }
        public Version CurrentVersion { get; set; }
        public Uri ReleaseNotesURL { get; set; }
        /// <summary>
        /// Null NextVersion counts as up to date; otherwise an update exists only when NextVersion
        /// is strictly greater. For example, 1.2 against 1.2 is up to date and 1.3 against 1.2 is
        /// not. A null CurrentVersion compares lower than any version.
        /// </summary>
        public bool IsUpToDate()
        {
            return (NextVersion is null) || !(NextVersion.CompareTo(CurrentVersion) > 0);
        }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            var toString = "Update Response:\n";
            toString += $"  Next Version: {NextVersion}\n";
            toString += $"  Current Version: {CurrentVersion}\n";
            toString += $"  Release Notes URL: {ReleaseNotesURL}\n";
            toString += $"  Is Up-to-date: {IsUpToDate()}\n";
            toString += $"  Download Link: {DownloadLink}\n";
            toString += $"  File Hash Code: {FileHashCode}\n";
            toString += $"  Product: {Product}\n";
            return toString;
        }

        /// <summary>
        /// Set only within the assembly; the update check fills these in, and downloads depend on
        /// them.
        /// </summary>
        internal Uri DownloadLink { get; set; }
        internal string FileHashCode { get; set; }
        internal string Product { get; set; }
    }
}
