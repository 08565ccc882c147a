using Microsoft.Win32;

namespace ExtraSteps
{
    internal static class RegKeyFixes
    {
        /// <summary>
        /// Updates a couple of registry keys to fix problem where we are setting the key directly in the wxs.
        /// When Windows runs on some machines, it writes paths using "/" rather instead of "\", like we specify.
        /// What results is that Windows ignores the key, thinking its malformed.
        /// </summary>
        public static void AddAssetStoreProtocolRegKeys(string installDir)
        {
            // Writing to ClassesRoot needs administrator rights; a failure here is not caught and
            // ends the program with an exception.
            var classesRoot = Registry.ClassesRoot;
            using var protocolKey = classesRoot.CreateSubKey(@"obsadexsnagit");
            protocolKey.SetValue(string.Empty, @"URL:Snagit Protocol");
            protocolKey.SetValue(@"URL Protocol", string.Empty);
            using var defaultIconKey = protocolKey.CreateSubKey("DefaultIcon");
            // installDir is used as given; a trailing backslash produces a doubled separator in
            // the path.
            defaultIconKey.SetValue(string.Empty, $@"{installDir}\SnagitEditor.exe");
            // Quoting both the executable path and %1 keeps paths and URLs with spaces as single
            // arguments.
            using var commandKey = classesRoot.CreateSubKey(@"obsadexsnagit\Shell\open\command");
            commandKey.SetValue(string.Empty, $@"""{installDir}\SnagitEditor.exe"" ""%1""");
        }
    }
}
