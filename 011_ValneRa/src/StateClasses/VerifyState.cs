/*
 * Checks a downloaded installer by comparing the SHA-1 hash of the file at LocalFilePath with the
 * FileHashCode from the update data. A match sets ApprovedToInstall. A mismatch writes a warning
 * event and sets VerificationFailed, storing the computed hash as the message.
 */
using System.Globalization;
using TorroTroUtilities;

namespace StateClasses
{
    class VerifyState : ValneRa.StateClasses.State
    {
        #region Functions
        protected override void DoWork()
        {
            Logging.Info("VerifyState.DoWork");
            UpdateSettingsFile(StatusValue.Verifying);

            var computedHash = Hash.ComputeSHA1Hash(ProductUpdate.LocalFilePath);
            // This is exact string equality, so the stored hash must have the same format as
            // ComputeSHA1Hash output.
            if (ProductUpdate.FileHashCode == computedHash)
            {
                UpdateSettingsFile(StatusValue.ApprovedToInstall);
            }
            else
            {
                EventLogHelper.WriteTypeEntry(string.Format(CultureInfo.InvariantCulture, "Verification Failed using {0} to check {1} update to {2}", computedHash, ProductSetting.ProductName, ProductUpdate.NextVersion), System.Diagnostics.EventLogEntryType.Warning);
                UpdateSettingsFile(StatusValue.VerificationFailed, computedHash);
            }
        }
        #endregion
    }
}
