/*
 * Code-behind for the subscription-expired view; the constructor does nothing beyond building its
 * XAML content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for SubscriptionExpiredViewControl.xaml
    /// </summary>
    public partial class SubscriptionExpiredViewControl : UserControl
    {
        public SubscriptionExpiredViewControl()
        {
            InitializeComponent();
        }
    }
}
