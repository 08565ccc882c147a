/*
 * Exception that Updater.InstallUpdate throws in place of selected file, hash, process-start and
 * platform errors, with the original kept as the inner exception.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public class UnableToInstallUpdateException : System.Exception
    {
        public UnableToInstallUpdateException() { }
        public UnableToInstallUpdateException(string message) : base(message) { }
        public UnableToInstallUpdateException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
