/*
 * Passes process starts straight to Process.Start behind the IProcess interface, which Updater
 * uses to launch the installer.
 */
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    internal class ProcessWrapper : IProcess
    {
        public Process Start(string fileName, string arguments)
        {
            return Process.Start(fileName, arguments);
        }

        public Process Start(ProcessStartInfo startInfo)
        {
            return Process.Start(startInfo);
        }
    }
}
