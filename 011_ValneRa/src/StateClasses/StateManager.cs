/*
 * Drives the update steps until one of them records a message. Each pass maps the current status
 * to a state object through GetStateObject, reusing the object when its type already matches. It
 * then runs that object's DoCorrectActionForCurrentState, which advances or saves the status for
 * the next pass. Any failed-step status left from an earlier run is reset first, so the cycle
 * starts again from a check.
 */
using System;
using System.Globalization;
using System.Threading;

using TorroTroUtilities;

namespace ValneRa.StateClasses
{
    internal static class StateManager
    {
        #region internal methods
        internal static void IterateThroughTheStates(ProductSettingViewModel productSetting, ProductUpdateViewModel productUpdate, bool forceInstall)
        {
            // Kept across passes, so a single object serves all four statuses of its step.
            State state = null;

            // determine if we are in a failed component state 
            if (productUpdate.CurrentStatus == StatusValue.FailedCheck ||
                productUpdate.CurrentStatus == StatusValue.FailedDownload ||
                productUpdate.CurrentStatus == StatusValue.FailedVerify || productUpdate.CurrentStatus == StatusValue.FailedInstall)
            {
                // if so, return to a neutral state
                productUpdate.CurrentStatus = StatusValue.Failed;
                productUpdate.Message = string.Empty;
                productUpdate.SaveToSettingsFile();
            }
            
            Logging.Info(string.Format(CultureInfo.InvariantCulture, "StateManager: IterateThroughTheStates: Message: {0}, Install? {1}", productUpdate.Message, forceInstall ? "yes" : "no"));

            // The loop ends only when a state writes a non-empty message; states that only change
            // the status keep it going, with a 25 ms pause between passes.
            while (String.IsNullOrEmpty(productUpdate.Message))
            {
                GetStateObject(productSetting, productUpdate, ref state);

                // This is an exact type match, and ForceInstall is set again on every pass, so the
                // flag also reaches a newly created InstallState.
                if (state.GetType() == typeof(InstallState))
                {
                    ((InstallState)state).ForceInstall = forceInstall;
                }

                state.DoCorrectActionForCurrentState();

                Thread.Sleep(25);
            }
        }

        internal static void GetStateObject(ProductSettingViewModel productSetting, ProductUpdateViewModel productUpdate, ref State stateObject)
        {
            // Without an update object the reference is left as it was passed in.
            if (productUpdate == null)
            {
                return;
            }

            // Read before the switch; a null incoming object gives a null type, which never equals
            // a state type, so a new object is made.
            var stateType = stateObject?.GetType();

            Logging.Info("GetStateObject: Status=" + productUpdate.CurrentStatus.ToString());

            switch (productUpdate.CurrentStatus)
            {
                case StatusValue.Check:
                case StatusValue.BusyCheckTrue:
                case StatusValue.Checked:
                case StatusValue.FailedCheck:
                    // state used to check for updates
                    if (stateObject == null || stateType != typeof(CheckingState))
                    {
                        stateObject = new CheckingState();
                    }
                    break;
                case StatusValue.Download:
                case StatusValue.BusyDownloadTrue:
                case StatusValue.Downloaded:
                case StatusValue.FailedDownload:
                    // state used to "download" a new installer file
                    if (stateObject == null || stateType != typeof(DownloadState))
                    {
                        stateObject = new DownloadState();
                    }
                    break;
                case StatusValue.Verify:
                case StatusValue.BusyVerifyTrue:
                case StatusValue.Verified:
                case StatusValue.FailedVerify:
                    // state used verify or validate the installer 
                    if (stateObject == null || stateType != typeof(global::StateClasses.VerifyState))
                    {
                        stateObject = new global::StateClasses.VerifyState();
                    }
                    break;
                case StatusValue.ReadyInstallFalse:
                case StatusValue.BusyInstallTrue:
                case StatusValue.Completed:
                case StatusValue.FailedInstall:
                    // state used to install the product
                    if (stateObject == null || stateType != typeof(InstallState))
                    {
                        stateObject = new InstallState();
                    }
                    break;
                case StatusValue.Failed:
                    // Failed is saved as Check here, so the CheckingState chosen below sees a
                    // first-time status and runs its DoWork.
                    productUpdate.CurrentStatus = StatusValue.Check;
                    productUpdate.SaveToSettingsFile();
                    // state used for checking
                    if (stateObject == null || stateType != typeof(CheckingState))
                    {
                        stateObject = new CheckingState();
                    }
                    break;
            }

            // A status outside these cases leaves the previous object unchanged, possibly null, so
            // the data objects are attached only when an object exists.
            if (stateObject != null)
            {
                stateObject.ProductUpdate = productUpdate;
                stateObject.ProductSetting = productSetting;
            }
        }
        #endregion
    }

}
