/*
 * Code-behind for the trial-ended view; the constructor only builds the XAML content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for TrialEndedViewControl.xaml
    /// </summary>
    public partial class TrialEndedViewControl : UserControl
    {
        public TrialEndedViewControl()
        {
            InitializeComponent();
        }
    }
}
