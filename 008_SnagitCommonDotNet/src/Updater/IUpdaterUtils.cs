namespace SnagitCommonDotNet.Updater
{
    /// <summary>
    /// Common Snagit updater functions. 
    /// </summary>
    public interface IUpdaterUtils
    {
        /// <summary>
        /// Used to determine if Snagit can be shut down.
        /// </summary>
        /// <returns>true if Snagit can close because there are no prompts shown to the user or
        /// there are no captures or recordings in progress.</returns>
        bool CanCloseSnagit();

        /// <summary>
        /// Used to determine if Snagit is ready to show messages related to the updater. 
        /// </summary>
        /// <returns>true if it is ready to show messages to the user</returns>
        bool CanShowUpdaterMessages();

        /// <summary>
        /// Closes Snagit
        /// </summary>
        void CloseSnagit();

        /// <summary>
        /// Used to determine if the CaptureUI process has a visible UI.
        /// </summary>
        /// <returns>True if the CaptureUI has a visible UI to the end user</returns>
        bool IsCaptureUIVisible();

        /// <summary>
        /// Used to determine if the Editor process has a visible UI.
        /// </summary>
        /// <returns>True if the Editor has a visible UI to the end user</returns>
        bool IsEditorUIVisible();

        /// <summary>
        /// Used to determine if we are in the process of capturing and recording.
        /// </summary>
        /// <returns>True if we are capturing or recording</returns>
        bool IsCapturingOrRecording();
    }
}
