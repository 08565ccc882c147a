namespace TorroTroUtilities
{
    /// <summary>
    /// An update's progress, in blocks of four per step: start, busy, done, failed. The names after
    /// the first in each line are the same values under the names the steps report them by.
    /// </summary>
    public enum StatusValue
    {
        Check = 0, Default = Check,
        BusyCheckTrue = 1, CheckingForUpdates = BusyCheckTrue,
        Checked = 2, NoUpdatesFound = Checked,
        FailedCheck = 3, Error = FailedCheck,
        Download = 4,
        BusyDownloadTrue = 5, Downloading = BusyDownloadTrue,
        Downloaded = 6,
        FailedDownload = 7, DownloadFailed = FailedDownload,
        Verify = 8,
        BusyVerifyTrue = 9, Verifying = BusyVerifyTrue,
        Verified = 10, ApprovedToInstall = Verified,
        FailedVerify = 11, VerificationFailed = FailedVerify,
        ReadyInstallFalse = 12, ReadyToInstall = ReadyInstallFalse,
        BusyInstallTrue = 13,
        Completed = 14,
        FailedInstall = 15,
        /// <summary>Where done plus two lands after an install; the next run starts over at Check.</summary>
        Failed = 16,
    }
}
