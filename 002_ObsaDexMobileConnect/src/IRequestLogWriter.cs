namespace ObsaDex.MobileConnect
{
    /// <summary>
    /// Writes one log line; called only from the agent's worker.
    /// </summary>
    public interface IRequestLogWriter
    {
        void Write(string dataToLog);
    }
}
