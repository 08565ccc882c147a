/*
 * Code-behind for the token-issuer-unreachable view; its constructor only builds the XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for TokenIssuerUnreachableViewControl.xaml
    /// </summary>
    public partial class TokenIssuerUnreachableViewControl : UserControl
    {
        public TokenIssuerUnreachableViewControl()
        {
            InitializeComponent();
        }
    }
}
