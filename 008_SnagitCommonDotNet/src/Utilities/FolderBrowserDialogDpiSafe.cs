/*
 * Wraps the WinForms folder picker so it runs under a GDI-scaled DPI context. The settings are
 * copied into the inner dialog at show time, the context is pushed before the dialog and popped
 * after it, and the chosen path is copied back on OK. Dispose releases the inner dialog.
 */
using System;
using System.Windows.Forms;
using ObsaDex.DPI;

namespace SnagitCommonDotNet.Utilities
{
    public class FolderBrowserDialogDpiSafe : IDisposable
    {
        /// <summary>
        /// One dialog per wrapper, reused across ShowDialog calls and released by Dispose.
        /// </summary>
        private readonly FolderBrowserDialog _folderBrowserDialog = new FolderBrowserDialog();

        public bool ShowNewFolderButton { get; set; } = true;

        public string SelectedPath { get; set; } = string.Empty;

        /// <summary>
        /// Defaults to Desktop, the zero value of SpecialFolder.
        /// </summary>
        public Environment.SpecialFolder RootFolder { get; set; }

        public string Description { get; set; } = string.Empty;

        public FolderBrowserDialogDpiSafe()
        {
        }

        //Finalizer
         ~FolderBrowserDialogDpiSafe() 
        {
            // Passes false so the managed dialog is not touched during finalization.
            Dispose(false);
        }

        public DialogResult ShowDialog()
        {
            var context = new DPIContext();

            // Pushed before the dialog is shown and popped after it closes, so the dialog draws
            // under this context.
            context.PushGDIScaledContext();

            _folderBrowserDialog.ShowNewFolderButton = ShowNewFolderButton;
            _folderBrowserDialog.RootFolder = RootFolder;
            _folderBrowserDialog.Description = Description;
            _folderBrowserDialog.SelectedPath = SelectedPath;

            var result = _folderBrowserDialog.ShowDialog();
            // Copied back only when the user picked a folder; Cancel keeps the caller's path.
            if (result == DialogResult.OK)
            {
                SelectedPath = _folderBrowserDialog.SelectedPath;
            }
            
            context.PopContext();
            return result;
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                _folderBrowserDialog?.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
