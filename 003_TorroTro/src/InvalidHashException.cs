/*
 * Exception type that Updater catches during hash checks, turning it into a download error, an
 * install failure, or a not-yet-downloaded result.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public class InvalidHashException : System.Exception
    {
        public InvalidHashException() { }
        public InvalidHashException(string message) : base(message) { }
        public InvalidHashException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
