/*
 * Code-behind for the library location window, which takes the location view model as its
 * DataContext. The confirm handler sets a true dialog result, first asking Yes/No when the
 * constructor's showWarning flag was set.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using SnagitCommonDotNet.Controls;

namespace Library.UI.LibraryLocation
{
    [ExcludeFromCodeCoverage]
    public partial class LibraryLocationDialog : CommonWindow
    {
        private readonly bool _showWarning;
        
        public LibraryLocationDialog(LibraryLocationDialogViewModel model, bool showWarning)
        {
            DataContext = model;
            _showWarning = showWarning;

            InitializeComponent();
        }

        private void OnConfirmButtonClicked(object sender, RoutedEventArgs e)
        {
            if (_showWarning)
            {
                if (MessageBox.Show(SnagitCommonDotNetRes.Resources.MissingLibraryAreYouSureText,
                        SnagitCommonDotNetRes.Resources.IDS_ERROR_TITLE,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                {
                    // Any answer but Yes leaves the window open so the user can pick again.
                    return;
                }
            }

            DialogResult = true;
            
        }
    }
}
