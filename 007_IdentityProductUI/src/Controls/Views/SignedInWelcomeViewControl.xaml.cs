/*
 * Code-behind for the signed-in welcome view; the constructor only builds the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for SignedInWelcomeViewControl.xaml
    /// </summary>
    public partial class SignedInWelcomeViewControl : UserControl
    {
        public SignedInWelcomeViewControl()
        {
            InitializeComponent();
        }
    }
}
