/*
 * Logging agent whose every member does nothing, so callers can log without null checks.
 */
namespace ObsaDex.MobileConnect
{
    internal class NullLoggingAgent : ILoggingAgent
    {
        public void Dispose()
        {
        }

        public void Log(string data)
        {
        }

        public void Start()
        {
        }

        public void Stop()
        {
        }
    }
}
