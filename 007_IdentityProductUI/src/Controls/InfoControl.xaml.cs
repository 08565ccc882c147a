/*
 * Info user control with one string dependency property, InfoText, registered with empty metadata
 * so it stays null until markup or a binding sets the text.
 */
using System.Windows;
using System.Windows.Controls;

namespace Identity.Product.UI.Controls
{
	public partial class InfoControl : UserControl
	{
		#region Constructor
		public InfoControl()
		{
			InitializeComponent();
		}
		#endregion
		#region Properties
		#region InfoText
		public static readonly DependencyProperty InfoTextProperty =
	DependencyProperty.Register("InfoText", typeof(string), typeof(InfoControl),
								new PropertyMetadata());

		public string InfoText
		{
			get { return (string)GetValue(InfoTextProperty); }
			set { SetValue(InfoTextProperty, value); }
		}
		#endregion
		#endregion
	}
}
