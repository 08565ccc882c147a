/*
 * Code-behind for the lease-expired view; the constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for LeaseExpiredViewControl.xaml
    /// </summary>
    public partial class LeaseExpiredViewControl : UserControl
    {
        public LeaseExpiredViewControl()
        {
            InitializeComponent();
        }
    }
}
