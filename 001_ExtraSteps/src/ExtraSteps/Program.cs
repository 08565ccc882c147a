using System.Collections.Generic;
using System.Linq;

namespace ExtraSteps
{
    internal static class Program
    {
        /// <summary>
        /// ExtraSteps should be run
        /// </summary>
        /// <param name="args">
        ///     These args can contain whatever you need to pass to your actions.
        /// </param>
        /// <returns>
        /// Return 0 to indicate your extra steps were successful, else any other value to
        /// indicate that they were not.
        /// </returns>
        private static int Main(string[] args)
        {
            // Arguments arrive as key=value pairs; any argument without exactly one '=' is
            // dropped, so a value containing '=' is ignored.
            var argMap = new Dictionary<string, string>();
            args.ToList().ForEach(a =>
            {
                var split = a.Split('=');
                if (split.Length == 2)
                {
                    // Add throws on a repeated key, so passing the same key twice ends the program
                    // with an unhandled exception.
                    argMap.Add(split[0], split[1]);
                }
            });

            // Earlier releases are removed only in the install state; uninstall and repair runs
            // skip straight to the protocol keys.
            if (argMap.ContainsKey(SnagitBA.Constants.ExtraStepsState) && (argMap[SnagitBA.Constants.ExtraStepsState] == SnagitBA.Constants.ExtraStepsInstallState))
            {
                // A failed removal returns 1 before the protocol keys are written.
                if (!PreviousSnagitDetection.DetectAndUninstallPreviousVersions())
                {
                    return 1;
                }
            }

            if (argMap.ContainsKey("InstallDir"))
            {
                RegKeyFixes.AddAssetStoreProtocolRegKeys(argMap["InstallDir"]);
            }

            return 0;
        }
    }
}
