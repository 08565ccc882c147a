namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// Interface for controlling the crash handler module
    /// </summary>
    public interface ICrashHandlerController
    {
        /// <summary>
        /// Call to prevent the next dump from occurring.  This must be called before
        /// the crash occurs
        /// </summary>
        void PreventNextDump();
    }
    
    /// <summary>
    /// Used for testing the Crash Handler - Cause a crash that will occur in Interop code
    /// </summary>
    public interface ICrashInInteropController
    {
        /// <summary>
        /// This is only for testing the crash handler. Calling it is meant to crash the process
        /// from interop code.
        /// </summary>
        void DoCrashInInterop();
    }

    /// <summary>
    /// Used for testing the Crash Handler - Cause a crash that will occur in Native Code
    /// </summary>
    public interface ICrashInNativeController
    {
        /// <summary>
        /// This is a test hook like the one above. It crashes from native code so that the crash
        /// handler's native path can be checked.
        /// </summary>
        void DoCrashInNative();
    }
}
