/*
 * Runs the install step of the update cycle: it decides whether to install the downloaded package
 * now, runs it silently, and turns the installer's exit code into a saved status and a tray
 * balloon. DoWork waits briefly for a running product and, when the install is not forced, lets a
 * click on the tray flyout decide. It saves the busy status before calling Install. Install picks
 * how to launch the package from its file extension, and each exit code leads to a different next
 * status; OpenBrowserOnError then opens an error page only after a flyout click. The notification
 * icon field is shared by all three methods, so Install and OpenBrowserOnError must run while
 * DoWork still holds it undisposed. Whenever "Ready To Install" is written, the non-empty message
 * stops the StateManager loop.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;

using CommonManagedRes;

using ValneRa.WindowsNotificationArea;

using TorroTroUtilities;

namespace ValneRa.StateClasses
{
    internal class InstallState : State
    {
        /// <summary>
        /// Created anew on each DoWork call once the download URL check passes, used by Install and
        /// OpenBrowserOnError, and disposed before DoWork returns on every later path. Its
        /// WasClicked value decides an unforced install and also decides whether the error page
        /// opens.
        /// </summary>
        private UpdaterNotificationIcon _windowsNotificationIcon;

        /// <summary>
        /// Indicates if the installation should be done, even if the product is running
        /// </summary>
        public bool ForceInstall = false;

        /// <summary>
        /// Polls once a second and gives up after 60 polls. It returns true if the last check found
        /// the process not running, so it returns true at once when nothing runs. For example, a
        /// process that stops after 5 polls gives seconds = 5 and a result of true.
        /// </summary>
        private static bool WaitForProcessToExit(string pathToExecutable)
        {
            string exeName = Path.GetFileNameWithoutExtension(pathToExecutable);
            Logging.Info(string.Format(CultureInfo.InvariantCulture, "WaitForProcessToExit: {0}", exeName));

            int seconds = 0;
            bool isRunning = ProcessHelpers.IsRunning(pathToExecutable);

            // Each pass sleeps one second before checking again, so the bound of 60 caps the wait
            // at about a minute even if the process never exits.
            while (isRunning && seconds < 60)
            {
                seconds++;
                Thread.Sleep(1000);
                isRunning = ProcessHelpers.IsRunning(pathToExecutable);
            }

            Logging.Info(string.Format(
                CultureInfo.InvariantCulture,
                "InstallState: WaitForProcessToExit: Waited: {0}s, process exited? {1}",
                seconds,
                isRunning ? "no" : "yes"));

            return !isRunning;
        }

        protected override void DoWork()
        {
            // A forced install of a product that is not running goes straight to Install without
            // showing the icon.
            bool doInstall = this.ForceInstall;

            Logging.Info(string.Format(
                CultureInfo.InvariantCulture,
                "InstallState: DoWork: force install? {0} ",
                this.ForceInstall ? "yes" : "no"));

            Logging.Info(string.Format(
                CultureInfo.InvariantCulture,
                "InstallState: DoWork: product running? {0} ",
                this.ProductSetting.IsProductRunning() ? "yes" : "no"));

            // if there is no url, we cannot install (a "marketing message" answer). The message
            // ends the state loop and keeps the offer ready to install.
            if (this.ProductUpdate.DownloadUrl == null)
            {
                Logging.Error("DoWork() Product.DownloadUrl = null");
                this.UpdateSettingsFile(StatusValue.ReadyInstallFalse, "Ready To Install");
                return;
            }

            // The wait runs whether or not the install is forced, so an unforced run may pause up
            // to a minute here before the running check below chooses between the icon and
            // deferring.
            if (this.ProductSetting.IsProductRunning())
            {
                // Only the first executable in ProgramExePaths is waited on. A forced install does
                // not go ahead while that process keeps running, and an unforced one still asks.
                doInstall = WaitForProcessToExit(this.ProductSetting.ProgramExePaths.ElementAt(0)) && this.ForceInstall;
            }

            // Created only after the download URL check, so the early return above has nothing to
            // dispose.
            this._windowsNotificationIcon = new UpdaterNotificationIcon(this.ProductSetting);

            if (!doInstall)
            {
                // Checked again after the wait. If the product exited in the meantime, the user is
                // asked through the icon. If it still runs, the offer is saved as ready and the
                // pass ends.
                if (!this.ProductSetting.IsProductRunning())
                {
                    Logging.Info("InstallState: DoWork: Display notification icon");
                    this._windowsNotificationIcon.DisplayIconandFlyOut();
                    // WasClicked is read right after the flyout call returns, and it is the only
                    // way an unforced install goes ahead.
                    doInstall = this._windowsNotificationIcon.WasClicked;
                    Logging.Info(string.Format(
                        CultureInfo.InvariantCulture,
                        "InstallState: DoWork: {0}",
                        doInstall ? "install selected" : "do not install"));
                }
                else
                {
                    // The non-empty message ends the StateManager loop with the status left at
                    // ReadyInstallFalse.
                    this.UpdateSettingsFile(StatusValue.ReadyInstallFalse, "Ready To Install");
                    this._windowsNotificationIcon.Dispose();
                    return;
                }
            }

            if (doInstall)
            {
                // write to settings file that we are doing BUSY
                this.UpdateSettingsFile(StatusValue.BusyInstallTrue, null);
                // The busy status and the unchanged message are saved before the installer starts;
                // Install then saves the final status itself.
                this.Install();
            }
            else
            {
                this.UpdateSettingsFile(StatusValue.ReadyInstallFalse, "Ready To Install");
            }

            // Disposed only after Install returns, because Install shows its balloons through this
            // icon.
            this._windowsNotificationIcon.Dispose();
        }

        // do the actual installation
        private void Install()
        {
            Logging.Info(string.Format(CultureInfo.InvariantCulture, "InstallState: Install: {0}", this.ProductUpdate.LocalFilePath));

            ProcessHandler processHandler = new ProcessHandler();
            int exitCode = 0;

            // Shown with the largest int timeout while the installer runs; every outcome below
            // except 99 later shows a new balloon with a 30000 timeout.
            this._windowsNotificationIcon.DisplayBalloonText(UpdaterClient.WNA_Installing, int.MaxValue, false);

            try
            {
                // Stays null for an unknown extension, which skips the launch below and leaves
                // exitCode at 999.
                string pathToExecutable = null;
                string arguments = String.Empty;

                // The extension is compared in lower case, so ".EXE" or ".MSI" install as well.
                switch (Path.GetExtension(this.ProductUpdate.LocalFilePath).ToLowerInvariant())
                {
                    case ".exe":
                        pathToExecutable = this.ProductUpdate.LocalFilePath;
                        // An .exe package runs directly with quiet, no-restart switches and the
                        // updater property; .msi and .msp packages go through msiexec with /i or
                        // /p and the quoted file path.
                        arguments = "SOLVOFEN_INSTALLEDVIAUPDATER=1 /q /norestart";
                        break;
                    case ".msi":
                        pathToExecutable = "msiexec";
                        arguments = string.Format(
                            CultureInfo.InvariantCulture,
                            "/i \"{0}\" SOLVOFEN_INSTALLEDVIAUPDATER=1 /qn /norestart",
                            this.ProductUpdate.LocalFilePath);
                        break;
                    case ".msp":
                        pathToExecutable = "msiexec";
                        arguments = string.Format(
                            CultureInfo.InvariantCulture,
                            "/p \"{0}\" SOLVOFEN_INSTALLEDVIAUPDATER=1 /qn /norestart",
                            this.ProductUpdate.LocalFilePath);
                        break;
                    default:
                        // 999 is set here, not by any installer, and is handled below as invalid
                        // installation media.
                        exitCode = 999;
                        break;
                }

                if (!string.IsNullOrEmpty(pathToExecutable))
                {
                    Logging.Info(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "InstallState: Install: Run: {0}, Args: {1}",
                            pathToExecutable,
                            arguments));
                    // The value returned by OpenProcess is treated as the installer's exit code; 0
                    // counts as success below.
                    exitCode = processHandler.OpenProcess(pathToExecutable, arguments);
                }

                Logging.Info(
                    string.Format(
                        CultureInfo.InvariantCulture,
                        "InstallState: Install: exitcode: {0} ",
                        exitCode));
            }
            catch (Exception ex)
            {
                // Used detects cancel button of UAC prompt (ERROR_CANCELLED, whatever the language)
                // we want to ignore cancels or any other windows error in this case.
                if (ex is System.ComponentModel.Win32Exception win32 && win32.NativeErrorCode == 1223)
                {
                    // 99 marks a declined elevation prompt. It is only logged, with no event log
                    // entry, and later leaves the update ready to install.
                    exitCode = 99;
                    Logging.Exception(ex);
                }
                else
                {
                    // Any other launch error becomes -1, which falls to the default failure branch
                    // below.
                    exitCode = -1;
                    EventLogHelper.WriteTypeEntry(ex, EventLogEntryType.Warning);
                }
            }

            // Both 0 and 3010 save Completed with a null message, so the StateManager loop keeps
            // going and its next pass reaches HandleComplete. 99 saves "Ready To Install", which
            // stops the loop. 999 and every other code save FailedInstall with a message, which
            // also stops it; for example, exit code 1603 saves the message "Failed with 1603".
            switch (exitCode)
            {
                case 0:
                    this._windowsNotificationIcon.DisplayBalloonText(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            UpdaterClient.WNA_Success_BalloonText,
                            this.ProductSetting.ProductName), 
                        30000, 
                        true);
                    this.UpdateSettingsFile(StatusValue.Completed, null);
                    break;
                // Cancel Click
                case 99:
                    this.UpdateSettingsFile(StatusValue.ReadyInstallFalse, "Ready To Install");
                    break;
                case 999:
                    this._windowsNotificationIcon.DisplayBalloonText(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            UpdaterClient.WNA_Failure_BalloonText,
                            this.ProductSetting.ProductName), 
                        30000, 
                        true);
                    EventLogHelper.WriteTypeEntry(
                        string.Format(CultureInfo.InvariantCulture, "Invalid Installation Media"), 
                        EventLogEntryType.Warning);
                    this.UpdateSettingsFile(
                        StatusValue.FailedInstall, 
                        string.Format(CultureInfo.InvariantCulture, "Invalid Installation Media"));
                    this.OpenBrowserOnError(exitCode);
                    break;
                case 3010:
                    this._windowsNotificationIcon.DisplayBalloonText(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            UpdaterClient.WNA_Restart_BalloonText,
                            this.ProductSetting.ProductName),
                        30000, 
                        true);
                    this.UpdateSettingsFile(StatusValue.Completed, null);
                    // Completed is saved before the restart utility is launched, and the balloon
                    // uses the restart text instead of the success text.
                    UpdaterHelpers.LaunchUpdaterRestartUtility();
                    break;
                default:
                    this._windowsNotificationIcon.DisplayBalloonText(
                        string.Format(
                            CultureInfo.CurrentCulture,
                            UpdaterClient.WNA_Failure_BalloonText,
                            this.ProductSetting.ProductName), 
                        30000, 
                        true);
                    EventLogHelper.WriteTypeEntry(
                        string.Format(
                            CultureInfo.InvariantCulture, 
                            "Installation failed, returning {0} while trying to update {1} to {2}",
                            exitCode.ToString(CultureInfo.InvariantCulture),
                            this.ProductSetting.ProductName,
                            this.ProductUpdate.NextVersion), 
                        EventLogEntryType.Warning);
                    this.UpdateSettingsFile(StatusValue.FailedInstall, string.Format(CultureInfo.InvariantCulture, "Failed with {0}", exitCode.ToString(CultureInfo.InvariantCulture)));

                    this.OpenBrowserOnError(exitCode);
                    break;
            }
        }

        /// <summary>
        /// Opens a page only if WasClicked is true, so a forced install that never showed the
        /// flyout does not open one. The exit code goes into the errorcode query value, and spaces
        /// in the product name become underscores, so "My Tool" is sent as "My_Tool".
        /// </summary>
        private void OpenBrowserOnError(int exitcode)
        {
            if (this._windowsNotificationIcon.WasClicked)
            {
                string redirectUrl = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}/redirect.asp?target={1}&os={2}&lang={3}&product={4}&ver={5}&errorcode={6}",
                    "http://www.vendor.example",
                    "torrotroerror",
                    "win",
                    this.ProductSetting.LanguageKey,
                    this.ProductSetting.ProductName.Replace(" ", "_"),
                    ProductSetting.CurrentVersion,
                    exitcode.ToString(CultureInfo.InvariantCulture));

                Logging.Info(string.Format(CultureInfo.InvariantCulture, "InstallState: OpenBrowserOnError: Redirect: {0}", redirectUrl));

                // On this call form the URL is handed to the shell, which opens it with the
                // default browser.
                Process.Start(redirectUrl);
            }
        }
    }
}
