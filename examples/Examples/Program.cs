/*
 * Picks one example by its single command-line argument and runs it. A wrong number of arguments
 * or an unknown name prints the usage with all keys and exits with 2; a run that finishes exits
 * with 0.
 */
using System;
using System.Collections.Generic;

namespace Examples
{
    /// <summary>
    /// One short example a library: Examples.exe &lt;library&gt;.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Keys use the dictionary's default case-sensitive comparer, so "Common" is not found
        /// while "common" is.
        /// </summary>
        static readonly Dictionary<string, Action> Examples = new Dictionary<string, Action>
        {
            ["mobileconnect"] = MobileConnectExample.Run,
            ["torrotro"] = TorroTroExample.Run,
            ["identity"] = IdentityExample.Run,
            ["common"] = CommonExample.Run,
            ["library"] = LibraryExample.Run,
        };

        static int Main(string[] args)
        {
            if (args.Length != 1 || !Examples.TryGetValue(args[0], out var example))
            {
                Console.WriteLine("usage: Examples.exe " + string.Join("|", Examples.Keys));
                return 2;
            }
            example();
            return 0;
        }
    }
}
