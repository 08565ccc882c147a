/*
 * Process-start abstraction mirroring two System.Diagnostics.Process.Start overloads.
 */
using System.Diagnostics;

namespace TorroTro
{
    internal interface IProcess
    {
        Process Start(string fileName, string arguments);

        Process Start(ProcessStartInfo startInfo);
    }
}
