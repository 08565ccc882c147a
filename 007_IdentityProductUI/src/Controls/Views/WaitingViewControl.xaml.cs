/*
 * Code-behind for the waiting view; the constructor does nothing beyond building its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls.Views
{
    /// <summary>
    /// Interaction logic for WaitingViewControl.xaml
    /// </summary>
    public partial class WaitingViewControl : UserControl
    {
        #region Constructor

        public WaitingViewControl()
        {
            InitializeComponent();
        }

        #endregion
    }
}
