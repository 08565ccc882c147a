/*
 * Tests library search and cloud sync folder detection. A LibraryStore scans a temp folder of
 * empty files and filters them by type and keywords, and the index SQL helpers are checked on
 * their own output strings. CloudLibraryDetector reads each provider's sync root through the Home
 * environment, from files written under its folders and from a registry value; the test removes
 * that registry key afterwards.
 */
using System;
using System.IO;
using Directory = System.IO.Directory;
using System.Linq;
using System.Text;
using System.Threading;
using Library;
using Library.LibraryLocation;
using Library.WindowsSearch;
using Microsoft.Win32;
using ObsaDex.Tests.Common;
using SnagitCommonDotNet.Registry;
using SnagitCommonDotNet.Utilities.Wrappers;
using Xunit;

namespace ObsaDex.Tests.Library
{
    public class LibraryTests
    {
        [Fact]
        public void FolderScanFindsFilesOfTheTypeWhoseNamesHaveEveryKeyword()
        {
            var folder = MonoRun.NewTempDir();
            // Only two names match: each has both bug and report, in any order and case, and ends
            // in .snagx. The .mp4 and .txt files have another type, and Other bug lacks report.
            foreach (var name in new[] { "Bug report.snagx", "bug report.mp4", "Other bug.snagx", "Report bug old.snagx", "bug report.txt" })
            {
                File.WriteAllText(Path.Combine(folder, name), "");
            }
            // The store scans LibraryDirectory, so pointing it at the new temp folder limits the
            // results to these five files.
            var store = new LibraryStore(new WindowsSearchDatabase(), new WindowsSearchCrawlScopeManager()) { LibraryDirectory = folder };

            var images = store.CreateLibraryQuery().GetLibraryAsync("bug report", new MediaTypeSearchCriteria(FileType.SNAGX), CancellationToken.None, false).Result;
            Assert.Equal(new[] { "Bug report.snagx", "Report bug old.snagx" }, images.Select(i => Path.GetFileName(i.FilePath)).OrderBy(n => n));

            // With no keywords, every type and the last flag true, the test expects an empty
            // result whose InteropList holds four of the five files.
            var interop = store.CreateLibraryQuery().GetLibraryAsync("", new MediaTypeSearchCriteria(FileType.All), CancellationToken.None, true).Result;
            Assert.Empty(interop);
            Assert.Equal(4, interop.InteropList.Count);
        }

        [Fact]
        public void IndexQueriesBuildTheirSql()
        {
            // Each word is quoted with a trailing star for prefix matching, the words are joined
            // by AND and wrapped in single quotes, and the apostrophe in it's is doubled as SQL
            // escaping.
            Assert.Equal("'\"bug*\" AND \"it''s*\"'", WindowsSearchSqlHelper.BuildWordString(new[] { "bug", "it's" }));
            // Each file type becomes an equality test on SYSTEM.FILEEXTENSION, joined by OR inside
            // parentheses.
            Assert.Equal("(SYSTEM.FILEEXTENSION = '.snagx' OR SYSTEM.FILEEXTENSION = '.mp4')",
                new MediaTypeSearchCriteria(new[] { FileType.SNAGX, FileType.MP4 }).GetWhereSql());
        }

        [Fact]
        public void CategoriesSortByName()
        {
            var categories = new System.Collections.ObjectModel.ObservableCollection<global::Library.UI.CategoryItemViewModel>();
            // Work is added before Home yet comes second, so AddSorted places items by Name rather
            // than by insertion order.
            categories.AddSorted(new global::Library.UI.TagGroupItemViewModel { Name = "Work" });
            categories.AddSorted(new global::Library.UI.TagGroupItemViewModel { Name = "Home" });
            Assert.Equal(new[] { "Home", "Work" }, categories.Select(c => c.Name));
        }

        /// <summary>A user's home as the detector sees it: its folders and user environment variables.</summary>
        class Home : IEnvironment
        {
            public readonly string Root = MonoRun.NewTempDir();
            public string OneDrivePersonal;
            /// <summary>
            /// Each special folder maps to Root plus its enum name, for example
            /// Root/LocalApplicationData, so all provider files stay inside this test's temp
            /// folder.
            /// </summary>
            public string GetFolderPath(Environment.SpecialFolder folder) => Path.Combine(Root, folder.ToString());
            public string ExpandEnvironmentVariables(string name) => name;
            /// <summary>
            /// Only the user-scope OneDriveConsumer variable has a value; every other lookup gives
            /// null.
            /// </summary>
            public string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target) => variable == "OneDriveConsumer" && target == EnvironmentVariableTarget.User ? OneDrivePersonal : null;
        }

        static void Write(string path, string text)
        {
            // File.WriteAllText does not create folders, so the parent is made first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void CloudSyncRootsAreDetectedPerProviderAndMissingOnesGiveNothing()
        {
            var home = new Home { OneDrivePersonal = "/home/user/OneDrive" };
            var local = home.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var roaming = home.GetFolderPath(Environment.SpecialFolder.ApplicationData);
            var detector = new CloudLibraryDetector(home, new FileAccessor(), new RegistryKeyWrapper());
            Assert.Equal("", detector.GetFolderPath(LocationType.Box));
            Assert.Equal("", detector.GetFolderPath(LocationType.DropboxPersonal));

            Write(Path.Combine(local, "Box Sync\\sync_root_folder.txt"), "/home/user/Box");
            Write(Path.Combine(roaming, "Dropbox\\info.json"), "{\"personal\":{\"path\":\"/home/user/Dropbox\"},\"business\":{\"path\":\"/home/user/Dropbox (Work)\"}}");
            // Google Drive names a drive letter (X:\...), which only Windows has: a sync target
            // without a Google Drive desktop.ini is not taken.
            new RegistryKeyWrapper().SetValue(RegistryHive.CurrentUser, RegistryView.Registry64, @"Software\Google\DriveFS\Share", "SyncTargets",
                Encoding.UTF8.GetBytes("\x1a" + home.Root + "/NoDrive:\\\n"), RegistryValueKind.Binary);
            try
            {
                // The detector has already answered Box and Dropbox with empty strings, so its
                // cached paths are cleared to make it read the new files.
                detector.ClearCachedPaths();
                Assert.Equal("/home/user/Box", detector.GetFolderPath(LocationType.Box));
                Assert.Equal("/home/user/Dropbox", detector.GetFolderPath(LocationType.DropboxPersonal));
                Assert.Equal("/home/user/Dropbox (Work)", detector.GetFolderPath(LocationType.DropboxBusiness));
                Assert.Equal("", detector.GetFolderPath(LocationType.GoogleDrive));
                // No iCloud sync root is registered on this machine.
                Assert.Equal("", detector.GetFolderPath(LocationType.ICloud));
                Assert.Equal("/home/user/OneDrive", detector.GetFolderPath(LocationType.OneDrivePersonal));
                // OneDriveBusiness comes back null rather than an empty string, unlike the other
                // missing roots.
                Assert.Null(detector.GetFolderPath(LocationType.OneDriveBusiness));
            }
            finally
            {
                // Removes the key the test wrote even when an assertion fails; false keeps a
                // missing key from throwing.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Google", false);
            }
        }
    }
}
