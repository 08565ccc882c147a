/*
 * Builds and caches the file paths used by onboarding coach marks: bundled example files under a
 * culture-named folder beside the application, and per-user copies under an Onboarding folder in
 * the user settings directory. The constructor fixes both base directories once. Each getter
 * builds its path on first call and returns the stored string after that.
 */
using System;
using System.IO;
using System.Threading;
using SnagitCommonDotNet.Registry;
using SnagitCommonDotNet.Utilities.Wrappers;
using SnagitCommonDotNet.IUE.Interfaces;

namespace SnagitCommonDotNet.IUE.Coachmarks
{
    public class CoachMarkConstants : ICoachMarkConstants
    {
        /// <summary>
        /// An empty string means "not built yet"; every getter checks this sentinel before building
        /// its path, so each path is computed at most once per instance.
        /// </summary>
        private string _specialQuickVideoCaseExampleVideoPath = string.Empty;
        private string _specialQuickVideoCaseExampleVideoClonePath = string.Empty;
        private string _specialEnhancedScreenshotsCloneImagePath = string.Empty;
        private string _specialEnhancedScreenshotsExampleImagePath = string.Empty;

        private readonly string _baseAppDataDir;
        private readonly string _baseDir;

        public CoachMarkConstants(IRegistryConfig registry, IEnvironment environment)
        {
            // A null registry gives a null value here, which falls through to the local
            // application data fallback below.
            _baseAppDataDir = registry?.GetValue(StringItem.UserSettingsPath);
            if (string.IsNullOrEmpty(_baseAppDataDir))
            {
                // If environment is null, GetFolderPath yields null and Path.Combine throws
                // ArgumentNullException, so the fallback needs a real environment.
                _baseAppDataDir = Path.Combine(environment?.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ObsaDex", "Snagit");
            }
            // Appended in both branches, so every clone path sits under an Onboarding subfolder of
            // whichever base was chosen.
            _baseAppDataDir = Path.Combine(_baseAppDataDir, "Onboarding");
            // The UI culture is read once, at construction; with culture "en-US" this becomes the
            // application base directory plus "en-US".
            _baseDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Thread.CurrentThread.CurrentUICulture.Name);
        }


        public string GetSpecialQuickVideoCaseExampleVideoPath()
        {
            if (_specialQuickVideoCaseExampleVideoPath != string.Empty)
            {
                return _specialQuickVideoCaseExampleVideoPath;
            }
            // Unlike _baseDir, this reads the UI culture at the first call and joins the parts by
            // string concatenation, relying on BaseDirectory ending with a separator.
            _specialQuickVideoCaseExampleVideoPath = AppDomain.CurrentDomain.BaseDirectory + Thread.CurrentThread.CurrentUICulture.Name + @"\record-screen-webcam.mp4";
            return _specialQuickVideoCaseExampleVideoPath;
        }

        public string GetSpecialQuickVideoCaseExampleVideoClonePath()
        {
            if (_specialQuickVideoCaseExampleVideoClonePath != string.Empty)
            {
                return _specialQuickVideoCaseExampleVideoClonePath;
            }
            // The file name comes from a resource string, so the clone file name can vary with
            // resource localization.
            _specialQuickVideoCaseExampleVideoClonePath = Path.Combine(_baseAppDataDir, SnagitCommonDotNetRes.Resources.OnboardingVideoExample);
            return _specialQuickVideoCaseExampleVideoClonePath;
        }

        public string GetSpecialEnhancedScreenshotsCloneImagePath()
        {
            if (_specialEnhancedScreenshotsCloneImagePath != string.Empty)
            {
                return _specialEnhancedScreenshotsCloneImagePath;
            }
            _specialEnhancedScreenshotsCloneImagePath = Path.Combine(_baseAppDataDir, SnagitCommonDotNetRes.Resources.OnboardingScreenshotExample);
            return _specialEnhancedScreenshotsCloneImagePath;
        }

        public string GetSpecialEnhancedScreenshotsExampleImagePath()
        {
            if (_specialEnhancedScreenshotsExampleImagePath != string.Empty)
            {
                return _specialEnhancedScreenshotsExampleImagePath;
            }
            _specialEnhancedScreenshotsExampleImagePath = Path.Combine(_baseDir, "ScreenshotExample.snagx");
            return _specialEnhancedScreenshotsExampleImagePath;
        }
    }
}
