using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for ExpiredViewControl.xaml
    /// </summary>
    public partial class ExpiredViewControl : UserControl
    {
        public ExpiredViewControl()
        {
            // Builds the expired screen defined in its XAML.
            InitializeComponent();
        }
    }
}
