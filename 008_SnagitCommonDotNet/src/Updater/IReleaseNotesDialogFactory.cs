using System;

namespace SnagitCommonDotNet.Updater
{
    /// <summary>
    /// Interface for a ReleaseNote Dialog constructor that can be mocked for unit testing
    /// </summary>
    public interface IReleaseNotesDialogFactory
    {
        /// <summary>
        /// Create the (@see ReleaseNotesDialog)
        /// </summary>
        /// <param name="dataContext">Data Context to set releaseNoteDialog.DataContext to</param>
        /// <param name="owner">Window that should be the owner of the ReleaseNoteDialog</param>
        /// <returns>(@see ReleaseNoteDialog)</returns>
        ReleaseNotesDialog CreateDialog(Object dataContext, IntPtr owner);
    }
}
