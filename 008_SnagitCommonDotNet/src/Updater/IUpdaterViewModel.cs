using System.Threading.Tasks;
using TorroTro;

namespace SnagitCommonDotNet.Updater
{
    /// <summary>
    /// An interface for state the rest of the program needs to know about.
    /// </summary>
    public interface IUpdaterViewModel
    {
        /// <summary>
        /// Destroys the viewmodel's resources.
        /// </summary>
        void Dispose();

        /// <summary>
        /// The latest UpdateResponse, either from the registry or
        /// from the latest check.
        /// </summary>
        UpdateResponse LatestUpdateResponse { get; }

        /// <summary>
        /// Called from the menu item check for updates to check if there is an update.
        /// </summary>
        /// <returns>Task being executed.</returns>
        Task MenuCheckForUpdatesAsync();

        /// <summary>
        /// Called to check for updates automatically.
        /// </summary>
        /// <returns>Task being executed.</returns>
        Task AutoCheckForUpdatesAsync();

        /// <summary>
        /// Shows the Snagit release notes dialog.
        /// </summary>
        void ShowReleaseNotesDialog();

        /// <summary>
        /// Closes open updater windows such as CheckForUpdatesDialog and the ReleaseNotesDialog.
        /// </summary>
        void CloseUpdaterWindows();
    }
}
