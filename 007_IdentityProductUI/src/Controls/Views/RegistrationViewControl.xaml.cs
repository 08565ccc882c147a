/*
 * Code-behind for the registration view; the constructor only builds the XAML-defined content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for RegistrationViewControl.xaml
    /// </summary>
    public partial class RegistrationViewControl : UserControl
    {
        public RegistrationViewControl()
        {
            InitializeComponent();
        }
    }
}
