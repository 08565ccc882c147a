/*
 * Answers update queries from an in-memory table of release records. On the first GetUpdates call
 * on an instance, the table is loaded from an XML file under a per-user folder, or seeded with
 * built-in records that are then written to that file. Each query keeps records of the same
 * product and bitness whose version is strictly newer and whose minimum OS and .NET the client
 * meets, and prefers the caller's language. It then picks the lowest newer release in the current
 * major version or, failing that, the newest later major release without a download link. The
 * chosen info link is unescaped and its placeholders are filled with the caller's version and
 * language.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using TorroTroUtilities;


namespace ValneRa.Server
{
    public class MockServer : IUpdateServer
    {
        /// <summary>
        /// Relative subfolder appended to whichever base folder BaseFolder picks, including the
        /// temp-path fallback.
        /// </summary>
        const string _subFolder = @"ObsaDex\Updater";

        #region Version Comparison API
        /// <summary>
        /// Parses both strings with GetVersionFromString and compares them as System.Version
        /// values; if either fails to parse the result is false, so a record with a malformed
        /// version never qualifies. For example "22.1.3" against "21.4.5" gives true, while
        /// "21.4.5" against "21.4.5" gives true only when inclusive is set.
        /// </summary>
        private bool IsVersionHighEnough(string checkString, string minVersion, bool inclusive)
        {
            System.Version checkVersion = GetVersionFromString(checkString);
            System.Version minimumVersion = GetVersionFromString(minVersion);

            if (checkVersion != null && minimumVersion != null)
            {
                if (inclusive)
                {
                    return (checkVersion >= minimumVersion);
                }
                return (checkVersion > minimumVersion);
            }
            return false;
        }
        #endregion Version Comparison API

        #region IUpdateServer Implementation
        /// <summary>
        /// A rejected request and a request with nothing newer both return an empty UpdateData
        /// whose fields are all null, not null itself, so an empty result means no update.
        /// </summary>
        public UpdateData GetUpdates(ProductSettingViewModel psvm, Version os, Version dotNet)
        {
            // Loading is lazy and keyed on an empty record list, so a file that yields no records
            // is reloaded on every call.
            if (_dbTable.Records.Count == 0)
            {
                Logging.Info("MockServer: Populating XML database...");
                PopulateDatabase(ref _dbTable);
            }

            // log the request parameters
            Logging.Info("MockServer: GetUpdates for:");
            Logging.Info($"Product:{psvm.ProductName} & CurVer:{psvm.CurrentVersion} & Lang:{psvm.LanguageKey} & Lic:{psvm.KeyType} & OS:{os} & .NET:{dotNet} & Proc:x86 && Bit:{psvm.Bitness} & KeyVer:{psvm.KeyVersion}");
            // Starts empty; its fields are filled only inside one of the two branches below.
            UpdateData updateData = new UpdateData();

            // Simple checks to ensure we're getting reasonable OS and .NET
            // request parameters:  Keep these checks simple and sane.
            if (!IsClean(os.ToString()) || !IsClean(dotNet.ToString()))
            {
                Logging.Info("MockServer: returning due to invalid OS or .NET string!");
                return updateData;
            }

            // The client version must parse as two to four numeric parts, because its Major, Minor
            // and Build feed the filters and link tokens below; an empty string or a lone "22"
            // stops here.
            System.Version currentVersion = GetVersionFromString(psvm.CurrentVersion);
            if (currentVersion == null)
            {
                Logging.Info("MockServer: returning due to empty client version string!");
                return updateData;
            }

            // search the database for all new versions for this product with compatible requirements
            var viableUpdates = _dbTable.Records
                .Where(x => x.Product == psvm.ProductName
                    && x.Bitness == psvm.Bitness
                    && IsVersionHighEnough(x.LatestVersion, psvm.CurrentVersion, inclusive: false)
                    && IsVersionHighEnough(os.ToString(), x.MinimumOS, inclusive: true)
                    && IsVersionHighEnough(dotNet.ToString(), x.MinimumDotNet, inclusive: true))
                .OrderBy(x => GetVersionFromString(x.LatestVersion));

            // The query above keeps records whose product and bitness strings equal the client's,
            // whose LatestVersion is strictly above the current version and whose minimum OS and
            // .NET the client reaches or passes, in ascending version order. It is deferred LINQ,
            // so this Count and each later Any or First re-runs the filter over the table.
            Logging.Info($"MockServer: validUpdates count = {viableUpdates.Count()}");

            // Set only in the later-major branch; it chooses the "<target>" value further down.
            bool isFutureMajorUpdate = false;
            bool isUpdate = viableUpdates.Any();
            if (isUpdate)
            {
                // Keeps records for the caller's language or the wildcard "*", still ascending;
                // when none exist the language-free list is kept instead of returning nothing.
                // Example with the seeded table: client 18.0.0, "DEU", "64", OS 10.0, .NET 4.8 has
                // viable 64-bit 18.2.6 ENU/DEU/FRA, 19.1.7, 20.1.8, 21.4.5, 22.1.1, 22.1.3 and
                // 23.0.0, and this filter leaves only 18.2.6 DEU.
                var viableUpdatesLang = viableUpdates.Where(x => x.Language == psvm.LanguageKey || x.Language == "*")
                    .OrderBy(x => GetVersionFromString(x.LatestVersion));
                if (viableUpdatesLang.Any())
                {
                    viableUpdates = viableUpdatesLang;
                }

                // Is it in the current major version?
                var inMajorVersion = viableUpdates.Where(x => GetVersionFromString(x.LatestVersion).Major == GetVersionFromString(psvm.CurrentVersion).Major);
                // Every remaining record passed IsVersionHighEnough, so its LatestVersion parses
                // and the GetVersionFromString calls in these lambdas do not return null. Because
                // the list is ascending, First is the lowest newer release in the same major, e.g.
                // the 18.0.0 DEU client above gets 18.2.6 with its download link and hash.
                if (inMajorVersion.Any())
                {
                    Logging.Info("MockServer: is same major update");
                    // Same Major Version -- return the lowest newer version
                    var record = inMajorVersion.First();
                    var newVersion = GetVersionFromString(record.LatestVersion);
                    if (newVersion != null)
                    {
                        updateData.NextVersion = record.LatestVersion;
                        updateData.InfoLink = record.InformationUrl;
                        updateData.DownloadLink = record.DownloadUrl;
                        updateData.FileHashCode = record.DownloadFileHash;
                    }
                }
                else
                {
                    // Future Major Version -- return the newest version
                    var futureMajorVersion = viableUpdates.Where(x => GetVersionFromString(x.LatestVersion).Major > GetVersionFromString(psvm.CurrentVersion).Major);
                    if (futureMajorVersion.Any())
                    {
                        Logging.Info("MockServer: is future major update");
                        // Example: client 21.4.5 ENU 64-bit with OS 10.0 and .NET 4.8 has viable
                        // 22.1.1, 22.1.3 and 23.0.0, none in major 21, so the descending order
                        // picks 23.0.0.
                        var record = futureMajorVersion.OrderByDescending(x => GetVersionFromString(x.LatestVersion)).First();
                        var futureVersion = GetVersionFromString(record.LatestVersion);
                        if (futureVersion != null)
                        {
                            updateData.NextVersion = record.LatestVersion;
                            updateData.InfoLink = record.InformationUrl;
                            // Download link and hash are cleared, so a later-major answer carries
                            // only a version and an info link.
                            updateData.DownloadLink = null;
                            updateData.FileHashCode = null;
                        }
                        isFutureMajorUpdate = true;
                    }
                }
            }

            // Post-processing runs only when a chosen record supplied an info link.
            if (!string.IsNullOrEmpty(updateData.InfoLink))
            {
                // replace escaped XML characters and replace tokens
                updateData.InfoLink = CleanXmlEscapedCharacters(updateData.InfoLink);
                // The unescape above turns stored forms such as "&lt;lang&gt;" into "<lang>" so
                // the token search below can find them.
                Logging.Info($"MockServer: infoLink BEFORE replacing  target/version/lang: {updateData.InfoLink}");
                if (isUpdate)
                {
                    // "<target>" gets one of two fixed values depending on whether a later-major
                    // release was chosen.
                    updateData.InfoLink = ReplaceToken(updateData.InfoLink, "<target>", (isFutureMajorUpdate ? "evalmajorupdate" : "updateeval"));
                }
                // Tokens take the caller's current version, not the offered one: current 18.0.0
                // fills "<major>.<minor>.<maint>" as "18.0.0". A two-part current version such as
                // "18.0" has Build -1, so "<maint>" becomes "-1".
                updateData.InfoLink = ReplaceToken(updateData.InfoLink, "<major>", currentVersion.Major.ToString());
                updateData.InfoLink = ReplaceToken(updateData.InfoLink, "<minor>", currentVersion.Minor.ToString());
                updateData.InfoLink = ReplaceToken(updateData.InfoLink, "<maint>", currentVersion.Build.ToString());
                // "<lang>" is the caller's key even when the record came from the language-free
                // fallback.
                updateData.InfoLink = ReplaceToken(updateData.InfoLink, "<lang>", psvm.LanguageKey);
                Logging.Info($"MockServer: infoLink AFTER replace target/version/lang: {updateData.InfoLink}");
            }

            return updateData;
        }
        #endregion IUpdateServer Implementation

        #region Private Methods
        /// <summary>
        /// Version.TryParse accepts two to four numeric components; null, empty, a single number or
        /// non-numeric text yield null instead of an exception, which every caller here treats as
        /// "no version".
        /// </summary>
        private System.Version GetVersionFromString(string versionString)
        {
            System.Version version;

            if (System.Version.TryParse(versionString, out version))
            {
                return version;
            }

            return null;
        }

        /// <summary>
        /// Rejects null or blank text and any string containing ';', '=' or a single quote; a
        /// normal Version.ToString such as "10.0.19041" passes.
        /// </summary>
        private bool IsClean(string inputString)
        {
            return (!string.IsNullOrWhiteSpace(inputString) &&
                    !inputString.Contains(';') &&
                    !inputString.Contains('=') &&
                    !inputString.Contains('\''));
        }

        /// <summary>
        /// Replaces every occurrence of the token; null or whitespace input comes back unchanged,
        /// so null links can be passed through.
        /// </summary>
        private string ReplaceToken(string tokenizedString, string token, string value)
        {
            if (!string.IsNullOrWhiteSpace(tokenizedString))
            {
                tokenizedString = tokenizedString.Replace(token, value);
            }

            return tokenizedString;
        }

        /// <summary>
        /// Only &amp;lt;, &amp;gt; and &amp;amp; are unescaped; other entities such as &amp;quot;
        /// are left as they are.
        /// </summary>
        private string CleanXmlEscapedCharacters(string xmlString)
        {
            string cleanString = ReplaceToken(xmlString, "&lt;", "<");
            cleanString = ReplaceToken(cleanString, "&gt;", ">");
            // "&amp;" is replaced last so that "&amp;lt;" ends as "&lt;" rather than "<".
            cleanString = ReplaceToken(cleanString, "&amp;", "&");

            return cleanString;
        }

        /// <summary>
        /// Builds a path under a fixed local mock downloads root from the given file name; the
        /// seeded records are its only caller here.
        /// </summary>
        private static string InstallMsiUrl(string name)
        {
            return $@"C://MockDownloads/{name}";
        }
        #endregion Private Methods

        #region Database Setup
        // simple object graph to act as an in-memory version database
        public class DbTable
        {
            /// <summary>
            /// Created once and never replaced; XmlSerializer fills a get-only list property by
            /// adding items to it, so saved files load back through Records.
            /// </summary>
            private readonly List<DbRecord> _records = new List<DbRecord>();

            public List<DbRecord> Records
            {
                get { return _records; }
            }
        }

        /// <summary>
        /// One release row; every field is a string and versions are parsed only when compared, so
        /// a malformed version is kept but never selected.
        /// </summary>
        public class DbRecord
        {
            // used by XML Serialization
            public DbRecord()
            {
            }

            public DbRecord(string product, string latestVersion, string language, string bitness,
                string minimumOS, string minimumDotNet, string informationUrl, string downloadUrl, string fileHashCode)
            {
                Product = product;
                LatestVersion = latestVersion;
                Language = language;
                Bitness = bitness;
                MinimumOS = minimumOS;
                MinimumDotNet = minimumDotNet;
                InformationUrl = informationUrl;
                DownloadUrl = downloadUrl;
                DownloadFileHash = fileHashCode;
            }

            /// <summary>
            /// XmlSerializer names elements after these properties, so renaming one stops existing
            /// database files from filling it.
            /// </summary>
            public string Product { get; set; }
            public string LatestVersion { get; set; }
            /// <summary>
            /// A language key such as "ENU", or "*" to match any caller language.
            /// </summary>
            public string Language { get; set; }
            /// <summary>
            /// Compared as an exact string with psvm.Bitness, e.g. "64" or "32".
            /// </summary>
            public string Bitness { get; set; }
            public string MinimumOS { get; set; }
            public string MinimumDotNet { get; set; }
            public string InformationUrl { get; set; }
            public string DownloadUrl { get; set; }
            /// <summary>
            /// Copied into UpdateData.FileHashCode when this record is chosen in the same-major
            /// branch.
            /// </summary>
            public string DownloadFileHash { get; set; }

            public bool Matches(ProductSettingViewModel psvm, Version os, Version dotNet)
            {
                Version minOsVersion = new Version(NormalizeVersion(this.MinimumOS));
                Version minDotNetVersion = new Version(NormalizeVersion(this.MinimumDotNet));
                return this.Product == psvm.ProductName && this.LatestVersion == psvm.CurrentVersion
                    && minOsVersion.Major == os.Major && minOsVersion.Minor == os.Minor
                    && minDotNetVersion.Major == dotNet.Major
                    && this.Bitness == psvm.Bitness;
            }

            private static string NormalizeVersion(string version)
            {
                if (string.IsNullOrEmpty(version))
                {
                    version = "0";
                }
                List<string> parts = version.Split('.').ToList();
                int numParts = parts.Count <= 4 ? parts.Count : 4;
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < numParts; ++i)
                {
                    sb.Append((i == 0) ? parts[i] : "." + parts[i]);
                }
                // With more than four parts, 4 - Count is negative and this loop adds nothing.
                for (int i = 0; i < (4 - parts.Count); ++i)
                {
                    sb.Append(".0");
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Per-instance cache; each new MockServer starts empty and loads on its first GetUpdates.
        /// </summary>
        private DbTable _dbTable = new DbTable();

        /// <summary>
        /// The ref parameter lets the file-loading overload replace the caller's table with the
        /// deserialized instance.
        /// </summary>
        private static void PopulateDatabase(ref DbTable table)
        {
            string dbFilename = FileName();
            // An existing file replaces the built-in records entirely, so editing it changes the
            // answers; once it is deleted, the next load seeds and writes the built-in records
            // again.
            if (File.Exists(dbFilename))
            {
                PopulateDatabase(ref table, dbFilename);
                return;
            }

            // Argument order: product, latest version, language, bitness, minimum OS, minimum
            // .NET, info link with placeholders, download location, hash.
            table.Records.Add(new DbRecord("Snagit", "22.1.3", "ENU", "64", "6.1.7600.0", "4.7.2", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", InstallMsiUrl("Snagit22_2_0_x64_FutureBld21634.exe"),"E9C60E27F7FAA2B422C433F8FABF69761D716E7C"));
            table.Records.Add(new DbRecord("Snagit", "23.0.0", "ENU", "64", "6.1.7600.0", "4.7.2", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", "", ""));
            table.Records.Add(new DbRecord("Snagit", "11.4.2", "DEU", "32", "5.1.2603.0", "4.0.30319", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=deu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/deu/updater/11/snagitde.msi", "38E2B26E83801CF6A735AEFBB5AE454191651133"));
            table.Records.Add(new DbRecord("Snagit", "11.4.3", "ENU", "32", "5.1.2603.0", "4.0.30319", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=enu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/enu/updater/11/snagit.msi", "A242B539091175EA3FBF75CDF60C58EB27D0E71D"));
            table.Records.Add(new DbRecord("Snagit", "12.4.1", "ENU", "32", "6.1.7600.0", "4.0.30319", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=enu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/enu/updater/12/snagit.msi", "A78A191B4F42AE7549A1F9E748F58AB5C3558118"));
            table.Records.Add(new DbRecord("Snagit", "12.4.1", "DEU", "32", "6.1.7600.0", "4.0.30319", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=deu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/deu/updater/12/snagitde.msi", "FDC47F8966268EA55336882F5DF66F899FA13F27"));
            table.Records.Add(new DbRecord("Snagit", "13.1.7", "ENU", "32", "6.1.7600.0", "4.6", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=enu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/enu/updater/13/snagit.msi", "483FA19D8E1C4D45E048513CDB2AFD8C7B44C0C7"));
            table.Records.Add(new DbRecord("Snagit", "13.1.7", "DEU", "32", "6.1.7600.0", "4.6", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=deu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/deu/updater/13/snagitde.msi", "3557E3B841DD3A9ED45E01BC90FD7C243FE9CBA8"));
            table.Records.Add(new DbRecord("Snagit", "18.2.6", "ENU", "64", "6.1.7600.0", "4.6", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=enu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/enu/updater/18/snagit.msi", "E574C11AE264F63E33FF5B7B1C551F19CD8F71FD"));
            table.Records.Add(new DbRecord("Snagit", "18.2.6", "ENU", "32", "6.1.7600.0", "4.6", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=enu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/enu/updater/18/32bit/snagit.msi", "BC95E2B3FD89443FE0489C80C70755F9B016CC8B"));
            table.Records.Add(new DbRecord("Snagit", "18.2.6", "DEU", "64", "6.1.7600.0", "4.6", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=deu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/deu/updater/18/snagitde.msi", "CA04D52DF73748B348427F0ACEC2E51A0210313D"));
            table.Records.Add(new DbRecord("Snagit", "18.2.6", "DEU", "32", "6.1.7600.0", "4.6", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=deu&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/deu/updater/18/32bit/snagitde.msi", "57B6490C59B80225E87E2C9A544C42C507CFA6D4"));
            table.Records.Add(new DbRecord("Snagit", "18.2.6", "FRA", "64", "6.1.7600.0", "4.6", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=fra&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/fra/updater/18/snagitfr.msi", "D4A61930E4EAA7FA086CC362D4E9A7CE26BECECF"));
            table.Records.Add(new DbRecord("Snagit", "18.2.6", "FRA", "32", "6.1.7600.0", "4.6", "https://www.vendor-dev.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=fra&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/fra/updater/18/32bit/snagitfr.msi", "1BD87539585A114548E11F65594E489074BC15AC"));
            table.Records.Add(new DbRecord("Snagit", "19.1.7", "ENU", "64", "6.1.7600.0", "4.6", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/releases/updater/19/snagit.exe", "20849887A47CDF1BB64DFC118662E298247F049A"));
            table.Records.Add(new DbRecord("Snagit", "19.1.7", "ENU", "32", "6.1.7600.0", "4.6", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/releases/updater/19/32bit/snagit.exe", "60464903D8319BF0DA55942CC0EEAF9372AB71F8"));
            table.Records.Add(new DbRecord("Snagit", "20.1.8", "ENU", "64", "6.1.7600.0", "4.6", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/releases/updater/20/snagit.exe", "D969F9E5EFFB73B9BAB0CC3C026E9E7FB4394040"));
            table.Records.Add(new DbRecord("Snagit", "20.1.8", "ENU", "32", "6.1.7600.0", "4.6", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/releases/updater/20/32bit/snagit.exe", "71BC6BF294633D5755C764BFD30CDFD5CF21F6B1"));
            table.Records.Add(new DbRecord("Snagit", "21.4.5", "ENU", "64", "6.1.7600.0", "4.6", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/releases/updater/21/snagit.exe", "C4E9B407AAF09D299A4C4F55985B0491366B2744"));
            table.Records.Add(new DbRecord("Snagit", "21.4.5", "ENU", "32", "6.1.7600.0", "4.6", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/releases/updater/21/32bit/snagit.exe", "89E52C32B9DB164A0FC0ECD1259B44E5D8DF94BE"));
            table.Records.Add(new DbRecord("Snagit", "22.1.1", "ENU", "64", "6.1.7600.0", "4.7.2", "https://www.vendor.example/redirect.asp?target=<target>&targetparam=SnagIt&product=snagit&lang=<lang>&ver=<major>.<minor>.<maint>&os=win", "https://download.vendor-dev.example/snagit/releases/updater/22/snagit.exe", "8C168DC93074974FE29700E1CD1DA0D364D91C3A"));

            // Writes the seeded table so later instances load it from the file; a failed write is
            // only logged and this instance keeps using the in-memory records.
            SaveDatabase(table, dbFilename);
        }

        /// <summary>
        /// A read or parse error is logged and swallowed, leaving the caller's table untouched, so
        /// GetUpdates finds no updates and tries loading again on the next call.
        /// </summary>
        private static void PopulateDatabase(ref DbTable table, string filename)
        {
            try
            {
                // load the file into memory
                Stream memoryStream = new MemoryStream();
                using (Stream stream = new FileStream(filename, FileMode.Open, FileAccess.Read))
                {
                    // The whole file is copied into memory and the XML reader works on that copy
                    // after the rewind.
                    stream.CopyTo(memoryStream);
                    memoryStream.Position = 0;

                    // deserialize the file from memory
                    XmlSerializer serializer = XmlSerializer.FromTypes(new[] { typeof(DbTable) })[0];
                    using (XmlTextReader xmlReader = new XmlTextReader(memoryStream))
                    {
                        // A DTD in the file causes an error, and with no resolver no external
                        // resource is fetched while reading.
                        xmlReader.DtdProcessing = DtdProcessing.Prohibit;
                        xmlReader.XmlResolver = null;
                        table = serializer.Deserialize(xmlReader) as DbTable;
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Exception(e);
            }
        }

        /// <summary>
        /// Serializes into memory, then copies the bytes to the file; FileMode.Create overwrites an
        /// existing file. Errors are logged, not thrown.
        /// </summary>
        private static void SaveDatabase(DbTable table, string filename)
        {
            try
            {
                // prepare for serialization
                XmlSerializer serializer = XmlSerializer.FromTypes(new[] { typeof(DbTable) })[0];

                // remove namespaces
                XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
                // The empty prefix and namespace pair keeps the default xsi and xsd declarations
                // off the root element.
                ns.Add("", "");

                Stream memStream = new MemoryStream();

                // serialize to memory
                using (XmlTextWriter xmlWriter = new XmlTextWriter(memStream, new UTF8Encoding()))
                {
                    xmlWriter.Indentation = 4;
                    xmlWriter.IndentChar = ' ';
                    // Output is indented with four spaces per level.
                    xmlWriter.Formatting = Formatting.Indented;
                    serializer.Serialize(xmlWriter, table, ns);

                    // write to file
                    memStream.Position = 0;
                    using (FileStream outFile = new FileStream(filename, FileMode.Create))
                    {
                        memStream.CopyTo(outFile);
                    }
                }
            }
            catch (Exception e)
            {
                Logging.Exception(e);
            }
        }

        /// <summary>
        /// The database file is updatedatasource.xml inside the folder BaseFolder returns.
        /// </summary>
        private static string FileName()
        {
            return Path.Combine(BaseFolder(), "updatedatasource.xml");
        }

        /// <summary>
        /// Tries local application data, then the personal folder, each with _subFolder appended
        /// and created on demand; if both give an empty string, the subfolder under the temp path
        /// is returned without this method checking or creating it.
        /// </summary>
        private static string BaseFolder()
        {
            string baseFolder = SpecialFolder(Environment.SpecialFolder.LocalApplicationData);
            if (String.IsNullOrEmpty(baseFolder))
            {
                baseFolder = SpecialFolder(Environment.SpecialFolder.Personal);
                if (String.IsNullOrEmpty(baseFolder))
                {
                    baseFolder = Path.Combine(Path.GetTempPath(), _subFolder);
                }
            }

            return baseFolder;
        }

        /// <summary>
        /// Returns the existing or newly created subfolder; only UnauthorizedAccessException
        /// becomes an empty string, other IO errors propagate to the caller.
        /// </summary>
        private static string SpecialFolder(System.Environment.SpecialFolder specialFolder)
        {
            string subFolder = Path.Combine(Environment.GetFolderPath(specialFolder), _subFolder);
            if (System.IO.Directory.Exists(subFolder))
                return subFolder;

            try
            {
                System.IO.Directory.CreateDirectory(subFolder);
                return subFolder;
            }
            catch (UnauthorizedAccessException)
            {
                return string.Empty;
            }
        }

        #endregion Database Setup
    }
}
