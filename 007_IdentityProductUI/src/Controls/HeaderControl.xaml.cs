/*
 * Header user control that exposes CloseWindowCommand, an ICommand dependency property with no
 * default value, so the hosting view supplies the command that closing the window should run.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Identity.Product.UI.Controls
{
	public partial class HeaderControl : UserControl
	{
		#region Constructor
		public HeaderControl()
		{
			InitializeComponent();
		}
		#endregion

		#region Properties

		#region CloseWindowCommand
		public static readonly DependencyProperty CloseWindowCommandProperty =
		   DependencyProperty.Register("CloseWindowCommand", typeof(ICommand), typeof(HeaderControl));

		public ICommand CloseWindowCommand
		{
			get { return (ICommand)GetValue(CloseWindowCommandProperty); }
			set { SetValue(CloseWindowCommandProperty, value); }
		}
		#endregion
		#endregion
	}
}
