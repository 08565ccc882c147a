/*
 * Code-behind for the passive subscription-expired view; the constructor does nothing beyond
 * building its XAML content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for SubscriptionExpiredPassiveViewControl.xaml
    /// </summary>
    public partial class SubscriptionExpiredPassiveViewControl : UserControl
    {
        public SubscriptionExpiredPassiveViewControl()
        {
            InitializeComponent();
        }
    }
}
