using System;

namespace SnagitCommonDotNet.Utilities
{
    /// <summary>
    /// An interface containing methods that deal with Snagit as a whole
    /// </summary>
    public interface IAppUtilsController
    {
        /// <summary>
        /// Checks to see if the capture application is currently capturing. Specifically
        /// this means:
        /// * Freehand hilite
        /// * Freehand lasso
        /// * Freehand region capture
        /// * Menu capture
        /// * Object capture
        /// * Send to recording
        /// * Vertical scrolling batch capture
        /// * Window batch capture
        /// * Window capture
        /// * 5 second delay
        /// * Making a capture preset
        /// * Stream capture
        /// In all the above cases, this returns true. Otherwise returns false.
        /// </summary>
        /// <returns>false if the app isn't capturing or is not a capture app</returns>
        bool IsCaptureActive();

        /// <summary>
        /// Whether this is a beta build; betas do not update their outputs.
        /// </summary>
        bool IsBetaActive();

        /// <summary>
        /// Indicates whether we should ask the user to register.
        /// </summary>
        /// <param name="allowDialogForMultiUserKeys">the allow dialog for multi user keys</param>
        /// <returns>whether or not we currently can ask the user to register</returns>
        bool AllowRegistrationDialog(bool allowDialogForMultiUserKeys);

        /// <summary>
        /// Indicates whether we should let the user register.
        /// 
        /// Controls are registered via an entitlement ID.  If the code is for an Academic
        /// code, we allow user to Register (SoftwareOption.MultiUserKey).  If the code
        /// started as a managed user key, it should allow registration via GoToMyAccount,
        /// but not to individuals. All other options should not allow a register.
        /// </summary>
        /// <returns>true if the user can register</returns>
        bool AllowUserToRegister();

        /// <summary>
        /// Indicates whether a current key can support auto-updates. User tried to unlock
        /// with a GMTA key at some point, NOT a GMTA subscription
        /// </summary>
        /// <returns>true if the user can use auto-updates</returns>
        bool AllowAutoUpdateSupport();

        /// <summary>
        /// Sets the last trial reminder.
        /// </summary>
        void SetLastTrialReminder();

        /// <summary>
        /// Determines if we are hidden in the systray.
        /// </summary>
        /// <returns>whether or not we're hidden</returns>
        bool IsHidden();

        /// <summary>
        /// Method to determine if there's a child windows opened by native code that can't be closed from .net.
        /// </summary>
        /// <returns>false if we don't know of any open child windows, true if there are</returns>
        bool IsNativeChildWindowOpen();

        /// <summary>
        /// Gets the timestamp string to append to a filename.
        /// </summary>
        /// <returns>the filename timestamp</returns>
        string GetFileNameTimestamp();
    }
}
