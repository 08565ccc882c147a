/*
 * Removes any installed earlier release named in a fixed list of product codes, as an extra setup
 * step. DetectAndUninstallPreviousVersions walks the list, and for each code RunMsiExecUninstall
 * first asks CheckForUninstallString whether the machine-wide Uninstall registry key holds an
 * UninstallString for it. Only when one is found does it run msiexec silently and wait for it. A
 * code that is not present counts as success, so the overall result is false only when a present
 * release fails to uninstall or an exception is thrown.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;

namespace ExtraSteps
{
    internal static class PreviousSnagitDetection
    {
        /// <summary>
        /// Codes are checked and removed in array order, so newest first; a code added to Constants
        /// has no effect here until it is also listed in this array.
        /// </summary>
        static readonly string[] PreviousSnagitVersions =
        {
            // Add new version before this
            SnagitBA.Constants.ProductCode23_2_0,
            SnagitBA.Constants.ProductCode23_1_2,
            SnagitBA.Constants.ProductCode23_1_1,
            SnagitBA.Constants.ProductCode23_1_0,
            SnagitBA.Constants.ProductCode23_0_4,
            SnagitBA.Constants.ProductCode23_0_3,
            SnagitBA.Constants.ProductCode23_0_2,
            SnagitBA.Constants.ProductCode23_0_1,
            SnagitBA.Constants.ProductCode23_0_0
        };

        /// <summary>
        /// The trailing backslash lets a product code be appended directly to form the subkey path.
        /// </summary>
        const string HklmUninstallRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        public static bool DetectAndUninstallPreviousVersions()
        {
            // If any previous version detected and uninstall fails, then fail.
            bool success = true;
            foreach (var snagitProduct in PreviousSnagitVersions)
            {
                // The call sits before && so every code is still tried after a failure; with
                // success first, short-circuiting would skip the remaining codes.
                success = RunMsiExecUninstall(snagitProduct) && success;
            }

            return success;
        }

        static bool CheckForUninstallString(string productCode)
        {
            if (!Environment.Is64BitOperatingSystem)
            {
                return CheckForUninstallString(productCode, RegistryView.Registry32);
            }

            // On 64-bit Windows the entry may live in either registry view, so a hit in either one
            // counts as present.
            return CheckForUninstallString(productCode, RegistryView.Registry64)
                   || CheckForUninstallString(productCode, RegistryView.Registry32);
        }

        static bool CheckForUninstallString(string productCode, RegistryView view)
        {
            using (var registryHive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
            {
                using (var key = registryHive.OpenSubKey($@"{HklmUninstallRegKey}{productCode}"))
                {
                    if (key != null)
                    {
                        if (key.GetValueNames().ToList().Contains("UninstallString"))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        static bool RunMsiExecUninstall(string productCode)
        {
            try
            {
                if (CheckForUninstallString(productCode)) // only attempt if present
                {
                    using var process = new Process
                    {
                        StartInfo =
                        {
                        FileName = "msiexec.exe",
                        Arguments = $"/X {productCode} /qn UPGRADINGPRODUCTCODE={SnagitBA.Constants.ProductCode}",
                        UseShellExecute = false,
                        Verb = "runas"
                    }
                    };
                    process.Start();
                    process.WaitForExit();

                    // Any nonzero exit code counts as failure, except the codes that report success
                    // and only ask for a reboot (3010) or start one (1641).
                    if (process.ExitCode != 0 && process.ExitCode != 3010 && process.ExitCode != 1641)
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                // Any exception, such as msiexec failing to start, is reported as a failed
                // uninstall rather than escaping to Main.
                return false;
            }
            return true;
        }
    }
}
