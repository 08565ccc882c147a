/*
 * Runs the media library's search and cloud-folder detection on a throwaway tree under the temp
 * folder. It points XDG_DATA_HOME and XDG_CONFIG_HOME at local and roaming folders inside that
 * tree and writes the sync-root files that the detector reads. It also fills a Library folder with
 * four empty files. After both registrations it publishes the container as the global
 * Dependency.DependencyContainer. It then resolves the store and the detector, which must happen
 * only after that setup is done.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Library;
using Library.LibraryLocation;
using Library.WindowsSearch;
using ObsaDex.DependencyInjection;
using SnagitCommonDotNet;
using SnagitCommonDotNet.Utilities;

namespace Examples
{
    /// <summary>
    /// The media library's jobs that need no window: a folder-scan search (Windows Search is not
    /// here) and cloud sync-root detection from a home of its own.
    /// </summary>
    internal static class LibraryExample
    {
        public static void Run()
        {
            var root = Path.Combine(Path.GetTempPath(), "library-example-" + Guid.NewGuid().ToString("N"));
            var local = Path.Combine(root, "local");
            var roaming = Path.Combine(root, "roaming");
            // These variables are set before anything is resolved, so the detector used at the end
            // looks in these folders rather than the user's own.
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", local);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", roaming);
            Write(Path.Combine(local, "Box Sync\\sync_root_folder.txt"), "/home/demo/Box");
            Write(Path.Combine(roaming, "Dropbox\\info.json"), "{\"personal\":{\"path\":\"/home/demo/Dropbox\"}}");

            var library = Path.Combine(root, "Library");
            // Only the file names matter, since each file is empty. The .txt file and the two
            // .snagx files let the filters below show what they include.
            foreach (var name in new[] { "Invoice scan.snagx", "Invoice walkthrough.mp4", "Holiday.snagx", "notes.txt" })
            {
                Write(Path.Combine(library, name), "");
            }

            var container = new SnagitDependencyContainerAdapter();
            SnagitCommonRegistration.Register(container);
            LibraryRegistration.Register(container);
            // The container is published globally only after both registrations, so any code that
            // looks dependencies up through Dependency sees the complete set.
            Dependency.DependencyContainer = container;

            var store = container.Resolve<ILibraryStore>();
            store.LibraryDirectory = library;
            Console.WriteLine($"Library {library}, index status {store.Status}");
            // Searches for "invoice" with the all-file-types criteria, so both the .snagx and the
            // .mp4 file whose names contain it can match.
            var found = store.CreateLibraryQuery().GetLibraryAsync("invoice", new Library.UI.AllFileTypeItemViewModel().SearchCriteria, CancellationToken.None, false).Result;
            // The names are sorted before printing, so the output does not depend on the order in
            // which the query returns items.
            Console.WriteLine("Search \"invoice\", all media: " + string.Join(", ", found.Select(i => Path.GetFileName(i.FilePath)).OrderBy(n => n)));
            // An empty search text together with the image criteria lists the library's images
            // with no name filter.
            var images = store.CreateLibraryQuery().GetLibraryAsync("", new Library.UI.ImageFileTypeItemViewModel().SearchCriteria, CancellationToken.None, false).Result;
            Console.WriteLine("Images: " + string.Join(", ", images.Select(i => Path.GetFileName(i.FilePath)).OrderBy(n => n)));

            var detector = container.Resolve<ICloudLibraryDetector>();
            foreach (LocationType cloud in Enum.GetValues(typeof(LocationType)))
            {
                // Default and Custom are skipped; every other LocationType value is asked for its
                // folder.
                if (cloud != LocationType.Default && cloud != LocationType.Custom)
                {
                    var folder = detector.GetFolderPath(cloud);
                    // A null or empty path prints as "not found", so a provider with no sync-root
                    // file still gets one line.
                    Console.WriteLine($"{cloud}: {(string.IsNullOrEmpty(folder) ? "not found" : folder)}");
                }
            }
        }

        private static void Write(string path, string text)
        {
            // Creates the parent folders first, because File.WriteAllText does not create them;
            // creating a folder that already exists does nothing.
            System.IO.Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }
    }
}
