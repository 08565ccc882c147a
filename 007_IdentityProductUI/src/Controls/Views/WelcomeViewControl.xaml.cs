using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for WelcomeViewControl.xaml
    /// </summary>
    public partial class WelcomeViewControl : UserControl
    {
        public WelcomeViewControl()
        {
            // Builds the welcome screen defined in its XAML.
            InitializeComponent();
        }
    }
}
