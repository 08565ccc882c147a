/*
 * Covers onboarding analytics, tour example paths, share history and the subscription cache.
 * CoachmarkAnalytics turns a tour, a start place and a process into event names on a recording
 * tracker. CoachMarkConstants builds clone paths from the registry settings path or from the fixed
 * Home folders. ShareHistoryVm saves to a temp folder and reloads from it, and
 * SubscriptionInfoCache serializes through JsonSettingsSerializer into a temp settings directory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObsaDex.Tests.Common;
using SnagitCommonDotNet;
using SnagitCommonDotNet.IUE;
using SnagitCommonDotNet.IUE.Coachmarks;
using SnagitCommonDotNet.Licensing;
using SnagitCommonDotNet.ShareHistory;
using SnagitCommonDotNet.Utilities;
using Trackerbird;
using Xunit;

namespace ObsaDex.Tests.SnagitCommon
{
    /// <summary>
    /// Shares its collection with RegistryConfigTests, which also deletes and writes the same
    /// registry key, so xUnit does not run these tests at the same time as those.
    /// </summary>
    [Collection("SnagitRegistry")]
    public class OnboardingAndHistoryTests
    {
        [Fact]
        public void AnalyticsMapsEachTourAndStartPlaceToItsEvent()
        {
            var tracker = new RecordingTrackerbirdController();
            var analytics = new CoachmarkAnalytics(tracker);
            // No process is given here and the event ends in Edit, while the Capture call below
            // ends in Cap.
            analytics.TrackWorkflowStarted(OnboardingEnum.EnhancedScreenshots, WorkflowStartedFrom.WelcomeWindow);
            analytics.TrackWorkflowStarted(OnboardingEnum.None, WorkflowStartedFrom.WelcomeWindow, SnagitProcess.Capture);
            analytics.TrackWorkflowStarted(OnboardingEnum.VisualDocs, WorkflowStartedFrom.LearningCenter);
            analytics.TrackWorkflowCompleted(OnboardingEnum.QuickVideo, WorkflowStartedFrom.LearningCenter);
            analytics.TrackCustomEventExitedTour(OnboardingEnum.QuickVideo, 2, false, SnagitProcess.Editor, false, false);
            // Only this second exit call, which differs in process and in its last flag, yields an
            // event, and its step 2 shows as Step Exited: 3.
            analytics.TrackCustomEventExitedTour(OnboardingEnum.QuickVideo, 2, false, SnagitProcess.Capture, false, true);

            Assert.Equal(new[]
            {
                "Onboarding/OnboardingStartESWelcomeEdit",
                "Onboarding/OnboardingNoThanksWelcomeCap",
                "Onboarding/OnboardingStartVDLearningCenter",
                "Onboarding/OnboardingCompletedQVLearningCenter",
                "Onboarding/OnboardingExitedTour: Name of Tour: Quick Video | Step Exited: 3 | Workflow Started From: Capture",
            }, tracker.Events);
            // Tour None has no event when started from the learning center, so the call throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => analytics.TrackWorkflowStarted(OnboardingEnum.None, WorkflowStartedFrom.LearningCenter));
        }

        class Home : SnagitCommonDotNet.Utilities.Wrappers.IEnvironment
        {
            /// <summary>
            /// The folders are fixed strings, so the expected paths can be written out; no
            /// environment variable is set.
            /// </summary>
            public string GetFolderPath(Environment.SpecialFolder folder) => "/home/user/" + folder;
            public string ExpandEnvironmentVariables(string name) => name;
            public string GetEnvironmentVariable(string variable, EnvironmentVariableTarget target) => null;
        }

        [Fact]
        public void TourExamplesCloneIntoTheSettingsFolderOrLocalAppData()
        {
            var registry = new SnagitCommonDotNet.Registry.RegistryConfig();
            // Deleting the key leaves UserSettingsPath unset, so the default under local
            // application data applies.
            registry.Delete(SnagitCommonDotNet.Registry.RegistryKeyPath.SnagitVersion);
            var defaults = new CoachMarkConstants(registry, new Home());
            Assert.Equal(Path.Combine("/home/user/LocalApplicationData", "ObsaDex", "Snagit", "Onboarding", SnagitCommonDotNetRes.Resources.OnboardingVideoExample),
                defaults.GetSpecialQuickVideoCaseExampleVideoClonePath());

            // With a settings path stored, the onboarding folder moves under it.
            registry.SetValue(SnagitCommonDotNet.Registry.StringItem.UserSettingsPath, "/data/settings");
            try
            {
                Assert.Equal(Path.Combine("/data/settings", "Onboarding", SnagitCommonDotNetRes.Resources.OnboardingScreenshotExample),
                    new CoachMarkConstants(registry, new Home()).GetSpecialEnhancedScreenshotsCloneImagePath());
            }
            finally
            {
                // Deletes the key holding the stored path even if the assertion fails, so other
                // tests read defaults.
                registry.Delete(SnagitCommonDotNet.Registry.RegistryKeyPath.SnagitVersion);
            }
        }

        /// <summary>
        /// Times are relative to now, so the ages hold on whichever day the test runs.
        /// </summary>
        static ShareEvent Share(int daysAgo, string title, string destination) =>
            new ShareEvent { EventTime = DateTime.Now.AddDays(-daysAgo), DocumentTitle = title, DestinationName = destination };

        [Fact]
        public void ShareHistoryDropsOldEventsSortsTogglesAndReloads()
        {
            var folder = MonoRun.NewTempDir();
            var history = new ShareHistoryVm(folder);
            history.ShareEvents.Add(Share(2, "Beta", "Slack"));
            history.ShareEvents.Add(Share(1, "Alpha", "Box"));
            history.ShareEvents.Add(Share(91, "Old", "Email"));
            history.SaveShareHistory();

            var reloaded = new ShareHistoryVm(folder);
            // The 91-day-old event is gone after saving and reloading, and the rest come newest
            // first: Alpha, one day old, before Beta at two days.
            Assert.Equal(new[] { "Alpha", "Beta" }, reloaded.ShareEvents.Select(e => e.DocumentTitle));
            reloaded.CurrentSortingType = SortingType.Destination;
            Assert.Equal(new[] { "Slack", "Box" }, reloaded.ShareEvents.Select(e => e.DestinationName));
            // Choosing the same sort again flips its direction: Slack, Box becomes Box, Slack.
            reloaded.CurrentSortingType = SortingType.Destination;
            Assert.Equal(new[] { "Box", "Slack" }, reloaded.ShareEvents.Select(e => e.DestinationName));

            // After the ascending sort the first item is Box, Alpha's event, so only Beta is left
            // after the save.
            reloaded.RemoveShareEventCommand.Execute(reloaded.ShareEvents[0]);
            reloaded.SaveShareHistory();
            Assert.Equal(new[] { "Beta" }, new ShareHistoryVm(folder).ShareEvents.Select(e => e.DocumentTitle));
        }

        class FolderPaths : SnagitPaths
        {
            readonly string folder = MonoRun.NewTempDir();
            public override string UserSettingsDirectory => folder;
        }

        [Fact]
        public void SubscriptionCacheRoundTripsAndMissingFileGivesNull()
        {
            var cache = new SubscriptionInfoCache(new JsonSettingsSerializer<List<MaintenanceCacheData>>(new FolderPaths()));
            Assert.Null(cache.DeserializeInfo());
            cache.SerializeInfo(new List<MaintenanceCacheData> { new MaintenanceCacheData { Identifier = "SUB-1", ExpirationDate = new DateTime(2027, 6, 30), IsAutoRenewing = true } });
            var read = cache.DeserializeInfo().Single();
            Assert.Equal("SUB-1", read.Identifier);
            Assert.Equal(new DateTime(2027, 6, 30), read.ExpirationDate);
        }
    }
}
