/*
 * Exception that Updater.CheckForUpdatesAsync throws in place of selected network, timeout,
 * cancellation and communication errors, with the original kept as the inner exception.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public class CheckForUpdatesException : System.Exception
    {
        public CheckForUpdatesException() { }
        public CheckForUpdatesException(string message) : base(message) { }
        public CheckForUpdatesException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
