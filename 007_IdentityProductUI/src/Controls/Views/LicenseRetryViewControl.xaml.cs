/*
 * Code-behind for the license-retry view; the constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for LicenseRetryViewControl.xaml
    /// </summary>
    public partial class LicenseRetryViewControl : UserControl
    {
        public LicenseRetryViewControl()
        {
            InitializeComponent();
        }
    }
}
