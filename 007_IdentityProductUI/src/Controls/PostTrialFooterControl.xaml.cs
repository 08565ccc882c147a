/*
 * Code-behind that only loads the control's XAML-defined layout on construction.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls
{
    public partial class PostTrialFooterControl : UserControl
    {
        public PostTrialFooterControl()
        {
            InitializeComponent();
        }
    }
}
