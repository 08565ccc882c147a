using System.Windows.Controls;

namespace Identity.Product.UI.Controls
{
  /// <summary>
  /// Interaction logic for LimitedAccess.xaml
  /// </summary>
  public partial class LimitedAccess : UserControl
  {
    /// <summary>
    /// Loads the markup; the panel has no logic beyond this.
    /// </summary>
    public LimitedAccess()
    {
      InitializeComponent();
    }
  }
}
