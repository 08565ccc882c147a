// Stand-in for Windows Installer (msiexec.exe), which can't be had here. It does only the part
// the callers rely on: "/X {code}" removes the product's registration (its HKLM Uninstall key)
// and exits 0, or 1605 when the product isn't registered; any other form ("/i file.msi",
// "/p file.msp") prints what it was asked to install and exits 0.
using System;
using Microsoft.Win32;

namespace Msiexec
{
    internal static class Program
    {
        const int UnknownProduct = 1605;
        const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";

        static int Main(string[] args)
        {
            Console.WriteLine("msiexec " + string.Join(" ", args));
            if (args.Length < 2 || !string.Equals(args[0], "/X", StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }

            var removed = false;
            foreach (var view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (var hive = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
                {
                    if (hive.OpenSubKey(UninstallKey + args[1]) == null)
                    {
                        continue;
                    }
                    hive.DeleteSubKeyTree(UninstallKey + args[1]);
                }
                removed = true;
            }
            return removed ? 0 : UnknownProduct;
        }
    }
}
