using System.IO.Pipes;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// An interface for IPC and thread related functionality.
    /// </summary>
    public interface IIPCNotifyController
    {
        /// <summary>
        /// Sends the named pipe notify.
        /// </summary>
        /// <param name="process">the process to look for</param>
        /// <param name="notify">the notification type</param>
        /// <param name="data">the string data</param>
        /// <param name="parameters">and any additional parameters</param>
        void SendIPCNotify(SnagitProcess process, IPCNotifyWhich notify, string data, SendIPCNotifyParameters parameters);

        /// <summary>
        /// Sends the named pipe notify.
        /// </summary>
        /// <param name="process">the process to look for</param>
        /// <param name="notify">the notification type</param>
        /// <param name="data">the integer data</param>
        /// <param name="parameters">and any additional parameters</param>
        void SendIPCNotify(SnagitProcess process, IPCNotifyWhich notify, int data, SendIPCNotifyParameters parameters);

        /// <summary>
        /// Determines if a process other than this process is running
        /// </summary>
        /// <param name="process">which process to check ifis running</param>
        /// <returns>true if the other process is running</returns>
        bool IsOtherProcessRunning(SnagitProcess process);

        /// <summary>
        /// Starts the process
        /// </summary>
        /// <param name="process">the process to start</param>
        /// <param name="startProcessHidden">whether or not to start the process hidden</param>
        void StartProcess(SnagitProcess process, bool startProcessHidden);
    }

    /// <summary>
    /// The IPC notification enum for notifications across Snagit processes
    /// </summary>
    public enum IPCNotifyWhich : int
    {
        /// <summary>
        /// Tell the editor to reload the MyColors list
        /// </summary>
        ipcColorPickerReloadMyColors = 0,

        /// <summary>
        /// Tell the editor to advance previous image
        /// </summary>
        ipcGoPreviousImage = 1,

        /// <summary>
        /// Tell the editor to advance next image
        /// </summary>
        ipcGoNextImage = 2,

        /// <summary>
        /// Change the background color for VFI
        /// </summary>
        ipcChangeVfiBackgroundColor = 3,

        /// <summary>
        /// Enable/disable single-click floating toolbars
        /// </summary>
        ipcSetEnableOneClick = 4,

        /// <summary>
        /// Sent when sign-in status has changed.
        /// </summary>
        ipcIdentitySignInStatusChanged = 5,

        /// <summary>
        /// Continues the Co-Mark extension video workflow
        /// </summary>
        ipcContinueCoachMarkWorkflow = 6,

        /// <summary>
        /// End the Co-Mark extension video workflow
        /// </summary>
        ipcEndCoachMarkWorkflow = 7,

        /// <summary>
        /// Determines if the Co-Mark extension video is active
        /// </summary>
        ipcIsCoachmarkWorkflowActive = 8,

        /// <summary>
        /// Lets Snagit know that this is a QV CoachMark onboard workflow that is out of the normal app
        /// execution workflow. It lets the Snagit executable know what to set the 
        /// ExperienceID on when the app is opened.
        /// </summary>
        ipcRegisterCMQuickVideoWorkflow = 9,

        /// <summary>
        /// Lets Snagit know that this is a ES CoachMark onboard workflow that is out of the normal app
        /// execution workflow. It lets the Snagit executable know what to set the 
        /// ExperienceID on when the app is opened.
        /// </summary>
        ipcRegisterCMEnhancedScreenshotsWorkflow = 10,

        /// <summary>
        /// bring the editor to the foreground (beta)
        /// </summary>
        ipcForegroundEditor = 11,

        /// <summary>
        /// Syncronize Snagit when AppSettings are updated from the cloud.
        /// </summary> 
        ipcUpdateAppSettings = 12,

        /// <summary>
        /// Used to let the process that is currently recording a stepcapture that a new one was created. This will terminate the one currently in process.
        /// </summary>
        ipcNewStepCapture = 13,

        /// <summary>
        /// Asks the other app to start a CoachMark onboard workflow.
        /// </summary>
        ipcStartCoachMarkWorkflow = 14
    }

    /// <summary>
    /// The IPC notification enum for notification data types to be sent over the IPC message bus
    /// </summary>
    public enum IPCNotificationData : int
    {
        /// <summary>
        /// Notify that a sign in has happened to the new authentication contexts.
        /// </summary>
        IpcSignInNotificationData = 1,

        /// <summary>
        /// Notify that a sign out has happened to the new authentication contexts.
        /// </summary>
        IpcSignOutNotificationData = 2,

        /// <summary>
        /// Notify that we have new surveys to be loaded in SurveyMonkeyManager.
        /// </summary>
        IpcSurveysNotificationData = 3,    
    }

}
