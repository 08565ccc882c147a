/*
 * Code-behind for a view whose constructor only loads the XAML layout; its behavior comes from
 * that markup and its data context.
 */
using System.Windows;
using System.Windows.Controls;
using Identity.Product.UI.ViewModel;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for ContinueTrialViewControl.xaml
    /// </summary>
    public partial class ContinueTrialViewControl : UserControl
    {
        public ContinueTrialViewControl()
        {
            InitializeComponent();
        }
    }
}
