/*
 * Contract for a startable, stoppable sink that takes one string per Log call.
 */
using System;
namespace ObsaDex.MobileConnect
{
    public interface ILoggingAgent : IDisposable
    {
        void Start();
        void Stop();
        void Log(string data);
    }
}
