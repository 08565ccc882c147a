namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// The option restriction mode.
    /// </summary>
    public enum CaptureRestrictionMode
    {
        /// <summary>
        /// For Image capture.
        /// </summary>
        Image = 0,
        /// <summary>
        /// For Video capture.
        /// </summary>
        Video = 2,
        /// <summary>
        /// For Printer capture.
        /// </summary>
        Printer = 4,
        /// <summary>
        /// For Choice capture.
        /// </summary>
        Choice = 5,
    }

    /// <summary>
    /// Interface for functions that restrict capture modes.
    /// </summary>
    public interface ICaptureRestriction
    {
        /// <summary>
        /// Determines whether the specified capture restriction mode is available.
        /// </summary>
        /// <param name="mode">The capture restriction mode.</param>
        /// <returns>
        ///   <c>true</c> if the specified mode is available; otherwise, <c>false</c>.
        /// </returns>
        bool IsCaptureModeAvailable(CaptureRestrictionMode mode);
    }
}
