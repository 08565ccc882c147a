/*
 * Immutable pair of installer path and expected file hash. Updater creates it once a download is
 * verified, and InstallUpdate checks the file against the same hash again before launching it.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    public sealed class DownloadResult
    {
        public DownloadResult(string installerPath, string fileHashCode)
        {
            InstallerPath = installerPath;
            FileHashCode = fileHashCode;
        }

        public string InstallerPath { get; }

        public string FileHashCode { get; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return $"Download Result:\n" +
                $"  Installer Path: {InstallerPath}\n" +
                $"  File Hash Code: {FileHashCode}\n";
        }
    }
}
