namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// An interface for IPC and thread related functionality.
    /// </summary>
    public interface IEventWaitHandle
    {
        /// <summary>
        /// Sets the signal on the event.
        /// </summary>
        bool Set();

        /// <summary>
        /// Resets the signal on the event.
        /// </summary>
        bool Reset();

        /// <summary>
        /// Waits for the signal on the event.
        /// </summary>
        bool WaitOne();
    }
}
