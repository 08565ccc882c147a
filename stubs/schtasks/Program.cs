// Stand-in for the Windows Task Scheduler's command-line tool (schtasks.exe), which can't be
// had here: it prints what it was asked to do and exits 0.
using System;

namespace Schtasks
{
    internal static class Program
    {
        static int Main(string[] args)
        {
            Console.WriteLine("schtasks " + string.Join(" ", args));
            return 0;
        }
    }
}
