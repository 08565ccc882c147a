/*
 * Asks the user to pick a library restore file through the location UI. Returns the file's path,
 * or an empty string when the dialog is dismissed.
 */
using Library.UI.LibraryLocation;

namespace Library.LibraryRestore
{
   internal sealed class LibraryRestoreHandler : ILibraryRestore
   {
      public LibraryRestoreHandler(ILibraryLocationUI ui)
      {
         _ui = ui;
      }

      #region ILIBRARYRESTORE METHODS
      public string PromptForLibraryRestore()
      { 
         return _ui.ShowRestoreFileSelectDialog(out var filePath) ? filePath : string.Empty;
      }
      #endregion

      #region MEMBERS
      private readonly ILibraryLocationUI _ui;
      #endregion
   }
}
