using System.Windows.Controls;

namespace Identity.Product.UI.Windows
{
  /// <summary>
  /// Interaction logic for WaitingViewControl.xaml
  /// </summary>
  public partial class WaitingViewControl : UserControl
  {
    /// <summary>
    /// Loads the markup, so the cancel button exists once construction returns.
    /// </summary>
    public WaitingViewControl()
    {
      InitializeComponent();
    }
  }
}
