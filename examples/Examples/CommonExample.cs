/*
 * Runs four windowless library jobs one after another and prints what each one yields. The first
 * records tour start and completion events through a recording tracker. The second saves a share
 * history to a fresh temp folder and reloads it in two sort orders. The third round-trips one
 * subscription record through a JSON cache kept in that same folder. The last reads a default
 * registry setting, then stores a path, reads it back and overwrites it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SnagitCommonDotNet.IUE;
using SnagitCommonDotNet.IUE.Coachmarks;
using SnagitCommonDotNet.Licensing;
using SnagitCommonDotNet.Registry;
using SnagitCommonDotNet.ShareHistory;
using SnagitCommonDotNet.Utilities;
using Trackerbird;

namespace Examples
{
    /// <summary>
    /// SnagitCommonDotNet's jobs that need no window: tour analytics, share history, the
    /// subscription cache and registry settings.
    /// </summary>
    internal static class CommonExample
    {
        public static void Run()
        {
            // The recording tracker keeps every event it is sent in Events, so the two Track calls
            // below can be printed afterwards instead of being sent anywhere.
            var tracker = new RecordingTrackerbirdController();
            var analytics = new CoachmarkAnalytics(tracker);
            analytics.TrackWorkflowStarted(OnboardingEnum.QuickVideo, WorkflowStartedFrom.WelcomeWindow);
            analytics.TrackWorkflowCompleted(OnboardingEnum.QuickVideo, WorkflowStartedFrom.WelcomeWindow);
            Console.WriteLine("Tour events: " + string.Join(", ", tracker.Events));

            // Format "N" gives 32 hex digits with no hyphens, so every run gets its own folder;
            // the share history, the cache and the stored registry path all use it.
            var folder = Path.Combine(Path.GetTempPath(), "common-example-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(folder);
            var history = new ShareHistoryVm(folder);
            history.ShareEvents.Add(new ShareEvent { EventTime = DateTime.Now.AddDays(-1), DocumentTitle = "Bug report", DestinationName = "Slack", Link = "https://example.com/1" });
            history.ShareEvents.Add(new ShareEvent { EventTime = DateTime.Now.AddDays(-3), DocumentTitle = "Architecture", DestinationName = "Box", Link = "https://example.com/2" });
            // This entry is dated 120 days back and has no Link, unlike the two recent ones, so
            // the reload shows how such an entry is handled.
            history.ShareEvents.Add(new ShareEvent { EventTime = DateTime.Now.AddDays(-120), DocumentTitle = "Old", DestinationName = "Email" });
            history.SaveShareHistory();
            // A second view model built on the same folder reads from disk, so the titles printed
            // next are what survived SaveShareHistory, not the in-memory list.
            var reloaded = new ShareHistoryVm(folder);
            Console.WriteLine("Share history by date: " + string.Join(", ", reloaded.ShareEvents.Select(e => e.DocumentTitle)));
            // ShareEvents is printed again after the sort type is set to Destination, this time by
            // destination name.
            reloaded.CurrentSortingType = SortingType.Destination;
            Console.WriteLine("Share history by destination: " + string.Join(", ", reloaded.ShareEvents.Select(e => e.DestinationName)));

            // The serializer gets its folder from FolderPaths, so the cache file is written in the
            // run's temp folder rather than the usual user settings directory.
            var cache = new SubscriptionInfoCache(new JsonSettingsSerializer<List<MaintenanceCacheData>>(new FolderPaths(folder)));
            cache.SerializeInfo(new List<MaintenanceCacheData> { new MaintenanceCacheData { Identifier = "SUB-1", ExpirationDate = new DateTime(2027, 6, 30) } });
            // Single throws unless exactly one record comes back, which checks that the one record
            // written above round-trips.
            var cached = cache.DeserializeInfo().Single();
            Console.WriteLine($"Subscription cache: {cached.Identifier} expires {cached.ExpirationDate:yyyy-MM-dd}");

            var registry = new RegistryConfig();
            Console.WriteLine("OnboardingCapture (default): " + registry.GetValue(BoolItem.OnboardingCapture));
            registry.SetValue(StringItem.UserSettingsPath, folder);
            Console.WriteLine("UserSettingsPath (stored): " + registry.GetValue(StringItem.UserSettingsPath));
            // Overwrites the stored path after it has been shown, so the temp folder does not stay
            // in the registry setting after the run.
            registry.SetValue(StringItem.UserSettingsPath, "");
        }

        /// <summary>The settings folder of this run.</summary>
        private class FolderPaths : SnagitPaths
        {
            /// <summary>
            /// This is the run's temp folder. UserSettingsDirectory returns it, so anything that
            /// asks this object for user settings works inside that folder.
            /// </summary>
            private readonly string _folder;

            public FolderPaths(string folder) => _folder = folder;

            public override string UserSettingsDirectory => _folder;
        }
    }
}
