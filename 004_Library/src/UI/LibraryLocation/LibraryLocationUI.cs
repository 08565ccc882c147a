/*
 * Shows the library location prompts using injected directory, parent-window and help-redirect
 * services. ShowMissingLibraryDialog builds one of four message boxes, chosen by whether the
 * stored folder's drive root is gone and whether moving is disabled. It turns the chosen button
 * into a path: the current location for Recreate, the caller's picked folder for Choose Folder, or
 * an empty string otherwise. The other methods wrap a single-folder picker, a .snagarchive file
 * picker and LibraryLocationDialog, each modal on the parent window handle.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using SnagitCommonDotNet;
using SnagitCommonDotNet.Controls;
using SnagitCommonDotNet.Redirect;
using SnagitCommonDotNet.Utilities;
using SnagitCommonDotNet.Utilities.MessageBoxes;
using SnagitCommonDotNet.Utilities.Wrappers;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using WPFCommonViewModel.Command;

namespace Library.UI.LibraryLocation
{
    [ExcludeFromCodeCoverage]
    internal sealed class LibraryLocationUI : ILibraryLocationUI
    {
        /// <summary>
        /// These IDs are what ShowDialog returns and what ButtonSelected args carry. Quit leaves
        /// the returned path empty, which is how the caller tells it apart.
        /// </summary>
        private const uint QuitButtonId = 0;
        private const uint RecreateButtonId = 1;
        private const uint ChooseFolderButtonId = 2;

        private readonly IDirectory _directory;
        private readonly IParentWindowWrapper _parentWindow;
        private readonly IRedirect _redirect;

        public LibraryLocationUI(IDirectory directory, IParentWindowWrapper parentWindow, IRedirect redirect)
        {
            _directory = directory;
            _parentWindow = parentWindow;
            _redirect = redirect;
        }

        public string ShowMissingLibraryDialog(string currentLocation, bool movingDisabled, System.Func<LibraryLocationViewModel> selectLocationFunc)
        {
            // Tests the root of the stored path: for a location on drive D the check is on D's
            // root, so true means the whole drive is absent, not just the folder.
            var missingDrive = !_directory.Exists(_directory.GetDirectoryRoot(currentLocation));
            CustomMessageBox customMessageBox;
            // Missing drive with moving disabled: the only button is Quit.
            if (missingDrive && movingDisabled)
            {
                var message = string.Format(SnagitCommonDotNetRes.Resources.MissingLibraryMissingDriveNoMoveBodyText, currentLocation);
                customMessageBox = new CustomMessageBox(message, SnagitCommonDotNetRes.Resources.SnagitLibraryDialogTitle, SnagitCommonDotNetRes.Resources.MissingLibraryHeaderText, CustomMessageBoxIconType.Exclamation);
                customMessageBox.AddButton(SnagitCommonDotNetRes.Resources.MissingLibraryQuitSnagitButtonText, QuitButtonId, false, true);
            }
            else if (missingDrive)
            {
                var message = string.Format(SnagitCommonDotNetRes.Resources.MissingLibraryMissingDriveBodyText, currentLocation);
                customMessageBox = new CustomMessageBox(message, SnagitCommonDotNetRes.Resources.SnagitLibraryDialogTitle, SnagitCommonDotNetRes.Resources.MissingLibraryHeaderText, CustomMessageBoxIconType.Exclamation);
                customMessageBox.AddButton(SnagitCommonDotNetRes.Resources.MissingLibraryQuitSnagitButtonText, QuitButtonId, false, true);
                customMessageBox.AddButton(SnagitCommonDotNetRes.Resources.MissingLibraryChooseFolderButtonText, ChooseFolderButtonId, false, false);
                customMessageBox.RedirectCommmand = new RelayCommand(() => 
                {
                    _redirect.LaunchHelpRedirect(Redirects.HelpLibraryLocation);
                });
            }
            else if (movingDisabled)
            {
                // Drive present but moving disabled: the body text is given the Recreate and Quit
                // labels so it can name the two buttons offered.
                var message = string.Format(SnagitCommonDotNetRes.Resources.MissingLibraryMissingFolderNoMoveBodyText, currentLocation, SnagitCommonDotNetRes.Resources.MissingLibraryRecreateButtonText,
                    SnagitCommonDotNetRes.Resources.MissingLibraryQuitSnagitButtonText);
                customMessageBox = new CustomMessageBox(message, SnagitCommonDotNetRes.Resources.SnagitLibraryDialogTitle, SnagitCommonDotNetRes.Resources.MissingLibraryHeaderText, CustomMessageBoxIconType.Exclamation);
                customMessageBox.AddButton(SnagitCommonDotNetRes.Resources.MissingLibraryRecreateButtonText, RecreateButtonId, false, true);
                customMessageBox.AddButton(SnagitCommonDotNetRes.Resources.MissingLibraryQuitSnagitButtonText, QuitButtonId, true, false);
            }
            else // not moving disabled
            {
                
                // Drive present and moving allowed: all three buttons and the help link.
                var message = string.Format(SnagitCommonDotNetRes.Resources.MissingLibraryMissingFolderBodyText, currentLocation, SnagitCommonDotNetRes.Resources.MissingLibraryRecreateButtonText,
                    SnagitCommonDotNetRes.Resources.MissingLibraryChooseFolderButtonText);
                customMessageBox = new CustomMessageBox(message, SnagitCommonDotNetRes.Resources.SnagitLibraryDialogTitle, SnagitCommonDotNetRes.Resources.MissingLibraryHeaderText, CustomMessageBoxIconType.Exclamation);
                customMessageBox.AddButton(SnagitCommonDotNetRes.Resources.MissingLibraryRecreateButtonText, RecreateButtonId, false, true);
                customMessageBox.AddButton(SnagitCommonDotNetRes.Resources.MissingLibraryChooseFolderButtonText, ChooseFolderButtonId, false, false);
                customMessageBox.AddButton(SnagitCommonDotNetRes.Resources.MissingLibraryQuitSnagitButtonText, QuitButtonId, true, false);
                customMessageBox.RedirectCommmand = new RelayCommand(() => 
                {
                    _redirect.LaunchHelpRedirect(Redirects.HelpLibraryLocation);
                });
            }
            // Stays empty for Quit or any close that neither handler nor Recreate sets; the lambda
            // below captures and overwrites it.
            var selectedLocation = string.Empty;
            // Registered through WeakEventManager, so the box's event does not keep this listener
            // alive. It runs while ShowDialog is still modal, before the result is read below.
            WeakEventManager<CustomMessageBox, CustomMessageBoxEventArgs>.AddHandler(customMessageBox, "ButtonSelected", (_, args) =>
            {
                if (args.ButtonId == ChooseFolderButtonId)
                {
                    var chosenLocation = selectLocationFunc();
                    // When the picker returns null (for example, the user cancelled), Close is set
                    // to false so the message box stays open for another choice instead of closing
                    // with an empty path.
                    if (chosenLocation == null)
                    {
                        args.Close = false;
                        return;
                    }
                    selectedLocation = chosenLocation.FolderPath;
                }
            });

            // Only Recreate maps to the unchanged current path; Choose Folder already stored its
            // path in the handler.
            if (customMessageBox.ShowDialog() == RecreateButtonId)
            {
                selectedLocation = currentLocation;
            }

            return selectedLocation;
        }

        /// <summary>
        /// Returns true with the chosen folder only on Ok; on cancel the dialog is disposed and the
        /// out value is set to an empty string.
        /// </summary>
        public bool ShowFolderSelectDialog(out string selectedFolder)
        {
            using (var dialog = new CommonOpenFileDialog())
            {
                dialog.IsFolderPicker = true;
                dialog.Multiselect = false;
                if (dialog.ShowDialog(_parentWindow.Handle) == CommonFileDialogResult.Ok)
                {
                    selectedFolder = dialog.FileName;
                    return true;
                }
            }
            selectedFolder = string.Empty;
            return false;
        }

        public bool ShowRestoreFileSelectDialog(out string selectedFile)
        {
            using (var dialog = new CommonOpenFileDialog())
            {
                dialog.IsFolderPicker = false;
                dialog.Multiselect = false;
                // Restricts the picker to .snagarchive files, and DefaultFileName seeds the name
                // box with the matching wildcard.
                dialog.Filters.Add(new CommonFileDialogFilter(SnagitCommonDotNetRes.Resources.LibraryRestoreFilterDisplayName, ".snagarchive"));
                dialog.DefaultFileName = "*.snagarchive";
                dialog.Title = SnagitCommonDotNetRes.Resources.LibraryRestoreTitleText;
                if (dialog.ShowDialog(_parentWindow.Handle) == CommonFileDialogResult.Ok)
                {
                    selectedFile = dialog.FileName;
                    return true;
                }

                selectedFile = string.Empty;
                return false;
            }
        }

        public bool ShowLibraryLocationDialog(LibraryLocationDialogViewModel model, bool showWarning)
        {
            var window = new LibraryLocationDialog(model, showWarning);
            // ShowDialog gives a nullable bool, and only an explicit true from the confirm button
            // counts; closing any other way yields false or null, both returned as false.
            return window.ShowDialog(_parentWindow.Handle) == true;
        }
    }
}
