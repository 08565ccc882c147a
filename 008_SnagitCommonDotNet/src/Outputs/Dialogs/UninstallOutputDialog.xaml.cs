/*
 * Asks whether to uninstall a named output, showing the system question icon and a formatted
 * prompt. Each of the three buttons records its choice in Result and closes the window, so callers
 * read Result once the dialog has closed.
 */
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using SnagitCommonDotNet.Controls;

namespace SnagitCommonDotNet.Outputs.Dialogs
{
    public partial class UninstallOutputDialog : CommonWindow
    {
        #region Constructor(s)
        public UninstallOutputDialog(string outputName)
        {
            // The Win32 question icon is converted to a WPF bitmap before InitializeComponent, so
            // the XAML binding to QuestionIcon finds it.
            QuestionIcon = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Question.Handle,
                                                               Int32Rect.Empty,
                                                               BitmapSizeOptions.FromEmptyOptions());
            InitializeComponent();
            AreYouSureTextBlock.Text = string.Format(SnagitCommonDotNetRes.Resources.OptionsOutputsUninstallPrompt, outputName);
        }

        #endregion

        #region Events

        public ImageSource QuestionIcon { get; }

        /// <summary>
        /// If the window is closed without using a button, for example from the title bar, this
        /// keeps the default value of UninstallOutputDialogResult.
        /// </summary>
        public UninstallOutputDialogResult Result { get; private set; }

        private void OnRemoveAndRestartClicked(object sender, RoutedEventArgs e)
        {
            Result = UninstallOutputDialogResult.UninstallAndRestart;
            Close();
        }

        private void OnRemoveClicked(object sender, RoutedEventArgs e)
        {
            Result = UninstallOutputDialogResult.Uninstall;
            Close();
        }

        private void OnCancelClicked(object sender, RoutedEventArgs e)
        {
            Result = UninstallOutputDialogResult.Cancel;
            Close();
        }

        #endregion
    }
}
