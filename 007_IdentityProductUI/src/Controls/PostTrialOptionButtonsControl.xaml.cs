/*
 * Code-behind for a user control whose content is defined entirely in XAML.
 */
using System.Windows.Controls;

namespace Identity.Product.UI.Controls
{
	public partial class PostTrialOptionButtonsControl : UserControl
	{
		#region Constructor
		public PostTrialOptionButtonsControl()
		{
			InitializeComponent();
		}
		#endregion
	}
}
