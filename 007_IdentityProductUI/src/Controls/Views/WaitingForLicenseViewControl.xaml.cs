/*
 * Code-behind for the waiting-for-license view; the constructor only builds the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for WaitingForLicenseViewControl.xaml
    /// </summary>
    public partial class WaitingForLicenseViewControl : UserControl
    {
        public WaitingForLicenseViewControl()
        {
            InitializeComponent();
        }
    }
}
