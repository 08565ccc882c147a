/*
 * Exposes two version strings as constants that callers read without creating an instance.
 */
namespace ObsaDex.ExtensibilityFramework.Plugins
{
    public static class CurrentVersion
    {
        /// <summary>
        /// A const value is compiled into each caller, so changing it needs callers rebuilt.
        /// </summary>
        public const string ArchitectureVersion = "2.5.1.0";
        public const string FileVersion = "6.4.1.0";
    }
}
