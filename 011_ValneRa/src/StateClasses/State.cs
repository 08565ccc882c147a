/*
 * Base for the update steps, which the StateManager loop drives through
 * DoCorrectActionForCurrentState. The status value modulo 4 picks the action: 0 and 1 run the
 * step's own DoWork, 2 moves on to the next step through HandleComplete, and 3 cleans up through
 * HandleFailed. Steps share data only through the ProductUpdate and ProductSetting objects
 * assigned before each call. A non-empty message is what stops the loop.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using TorroTroUtilities;

namespace ValneRa.StateClasses
{
    internal abstract class State
    {
        #region Properties
        /// <summary>
        /// Both are assigned by StateManager.GetStateObject before every action; the protected
        /// getters let only derived states read them.
        /// </summary>
        public ProductUpdateViewModel ProductUpdate { protected get; set; }

        public ProductSettingViewModel ProductSetting { protected get; set; }
        #endregion

        #region public, then private, methods

        /// <summary>
        /// Builds a fixed subfolder path under the user's local application data folder; the folder
        /// itself is not created here.
        /// </summary>
        public string GetInstallerDownloadFolder()
        {
            string downloadFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            downloadFolder += @"\ObsaDex\Updater\Installers";

            return downloadFolder;
        }

        public void DoCorrectActionForCurrentState()
        {
            // For example, a status whose value is 6 gives 6 % 4 = 2 and runs HandleComplete.
            int state = (int)this.ProductUpdate.CurrentStatus % 4;

            Logging.Info("DoCorrectActionForCurrentState: State=" + state.ToString(CultureInfo.InvariantCulture));

            switch (state)
            {
                // if this is the first time for this step
                case 0:
                    this.DoWork();
                    break;
                // if we are busy with this step, but not done
                case 1:
                    this.DoWork();
                    break;
                // if we did it, and are done
                // (i.e. status is Checked, Downloaded, Verified, Completed)
                case 2:
                    this.HandleComplete();
                    break;
                // if we did it, and we failed
                case 3:
                    this.HandleFailed();
                    break;
            }
        }

        internal virtual void HandleComplete()
        {
            StatusValue previousTaskStatus = this.ProductUpdate.CurrentStatus;
            // Adding 2 to a status with remainder 2 gives remainder 0, the first-time value that
            // the next call sends to DoWork. The switch below uses the value from before the
            // change.
            this.ProductUpdate.CurrentStatus += 2;

            switch (previousTaskStatus)
            {
                // For Verified, the advanced status is saved with "Ready To Install" only while
                // the product runs, which stops the loop; otherwise the new status is left unsaved
                // for the next pass.
                case StatusValue.Verified:
                    if (this.ProductSetting.IsProductRunning())
                    {
                        this.UpdateSettingsFile(this.ProductUpdate.CurrentStatus, "Ready To Install");
                    }
                    break;
                case StatusValue.Completed:
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, "HandleComplete: InstallComplete: Current: {0}, Next: {1}", this.ProductSetting.CurrentVersion, this.ProductUpdate.NextVersion));
                    // The "Installed" message ends the StateManager loop after a successful
                    // install.
                    this.UpdateSettingsFile(this.ProductUpdate.CurrentStatus, "Installed");
                    Logging.Info(string.Format(CultureInfo.InvariantCulture, "RestartProductAfterUpdate: {0}", this.ProductSetting.RestartProductAfterUpdate));
                    if (!string.IsNullOrEmpty(this.ProductSetting.RestartProductAfterUpdate))
                    {
                        using (var process = new Process())
                        {
                            // Because UseShellExecute is false, the setting has to name an
                            // executable file rather than a document or URL.
                            var startInfo = new ProcessStartInfo(this.ProductSetting.RestartProductAfterUpdate) { CreateNoWindow = false, UseShellExecute = false };
                            process.StartInfo = startInfo;
                            if (!process.Start())
                            {
                                Logging.Error(string.Format(CultureInfo.InvariantCulture, "{0} did not start. Exit code={1}", this.ProductSetting.ProductName, process.ExitCode));
                            }
                        }
                    }
                    break;
            }

            // Runs after every completed step, so a success clears the retries that HandleFailed
            // counts.
            this.ProductUpdate.RetryCount = 0;
        }

        internal void HandleFailed()
        {
            // Removes the downloaded installer before retrying; a null path or a missing file is
            // skipped.
            if (this.ProductUpdate.LocalFilePath != null && File.Exists(this.ProductUpdate.LocalFilePath))
            {
                File.Delete(this.ProductUpdate.LocalFilePath);
            }
            // Failed is saved with a null message, so the loop keeps running, and GetStateObject
            // then turns Failed into Check.
            this.UpdateSettingsFile(StatusValue.Failed, null);

            this.ProductUpdate.RetryCount++;
        }

        protected abstract void DoWork();

        [System.ComponentModel.Localizable(false)]
        protected void UpdateSettingsFile(StatusValue status, string message = null)
        {
            Logging.Info(string.Format(CultureInfo.InvariantCulture, "UpdateSettingsFile: status: {0}; message: {1}", status, message));
            // The status is always replaced, but a null or empty message keeps the previous one,
            // so this method can never clear a message; any non-empty message stops the
            // StateManager loop.
            this.ProductUpdate.CurrentStatus = status;
            if (!string.IsNullOrEmpty(message))
            {
                this.ProductUpdate.Message = message;
            }

            this.ProductUpdate.SaveToSettingsFile();
        }
        #endregion
    }
}
