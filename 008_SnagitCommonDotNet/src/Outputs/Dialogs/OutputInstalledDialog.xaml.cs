/*
 * Confirms that an output was installed or updated. It binds the window to the output as
 * DataContext and shows the given icon. The promptForRestart flag switches it between a plain OK
 * confirmation and an update prompt offering to restart now or later.
 */
using System.Windows.Media.Imaging;
using SnagitCommonDotNet.Controls;
using ObsaDex.ExtensibilityFramework.Plugins.Output;

namespace SnagitCommonDotNet.Outputs.Dialogs
{
    public partial class OutputInstalledDialog : CommonWindow
    {
        public BitmapSource OutputIcon { get; }
        public OutputInstalledDialog(ObsaDexOutput output, BitmapSource icon, bool promptForRestart)
        {
            DataContext = output;
            // The icon is set before InitializeComponent so that XAML bindings read it while the
            // window loads. It is get-only and never changes afterwards.
            OutputIcon = icon;
            InitializeComponent();

            // The named controls used below exist only after InitializeComponent, so this setup
            // has to follow it.
            if (promptForRestart)
            {
                Title = SnagitCommonDotNetRes.Resources.OutputUpdateWindowTitle;
                WindowDescription.Text = SnagitCommonDotNetRes.Resources.OutputUpdateWindowDescription;
                RestartNowButton.Visibility = System.Windows.Visibility.Visible;
                RestartLaterOkButton.Content = SnagitCommonDotNetRes.Resources.OutputUpdateRestartLater;
                // Enter maps to restart now, and Escape maps to the restart-later button.
                RestartNowButton.IsDefault = true;
                RestartLaterOkButton.IsCancel = true;
            }
            else
            {
                Title = SnagitCommonDotNetRes.Resources.OutputInstalledWindowTitle;
                RestartNowButton.Visibility = System.Windows.Visibility.Collapsed;
                RestartLaterOkButton.Content = SnagitCommonDotNetRes.Resources.Ok;
                // With only one visible button, that button answers both Enter and Escape.
                RestartLaterOkButton.IsDefault = true;
                RestartLaterOkButton.IsCancel = true;
            }
        }

        /// <summary>Restart now answers true, which asks the installer to restart the product.</summary>
        private void RestartNowButton_Click(object sender, System.Windows.RoutedEventArgs e) => DialogResult = true;
    }
}
