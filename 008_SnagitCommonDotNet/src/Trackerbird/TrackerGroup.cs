/*
 * Gives each group of usage analytics events a fixed integer code, numbered one after another from
 * 0 to 39.
 */
namespace SnagitCommonDotNet.Trackerbird
{
    /// <summary>
    /// The groups the usage analytics events belong to.
    /// </summary>
    public enum TrackerGroup : int
    {
        /// <summary>
        /// A TrackerGroup field that has never been set reads as None, because None is 0, the
        /// default value for an enum.
        /// </summary>
        None = 0,
        EngagementMetric = 1,
        Video = 2,
        Capture = 3,
        Editor = 4,
        Share = 5,
        Story = 6,
        InitCapture = 7,
        Conversion = 8,
        Environment = 9,
        Presets = 10,
        Gif = 11,
        Painttools = 12,
        Onboarding = 13,
        Effects = 14,
        Translation = 15,
        CaptureType = 16,
        VideoFromImages = 17,
        Templates = 18,
        Themes = 19,
        CaptureTiming = 20,
        Library = 21,
        ScreenDraw = 22,
        AssetStore = 23,
        ShareLink = 24,
        CaptureCursor = 25,
        VideoEditing = 26,
        Updater = 27,
        Licensing = 28,
        Feedback = 29,
        SmartRedact = 30,
        StepCapture = 31,
        Experiments = 32,
        Navigation = 33,
        CapturePerformance = 34,
        EditorPerformance = 35,
        ExperimentalFeatures = 36,
        GrabText = 37,
        OpenIn = 38,
        /// <summary>
        /// Last is one above OpenIn (38). Its value of 39 equals the number of members before it,
        /// None included.
        /// </summary>
        Last = 39,
    }
}
