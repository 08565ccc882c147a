/*
 * Content area user control whose code-behind only adds LinkColorOverride, a Brush dependency
 * property that defaults to null and is open to bindings; how the brush is applied to content is
 * left to the markup.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Identity.Product.UI.Controls
{
	[DebuggerDisplay("Name: {" + nameof(Name) + "}")]
	public partial class ContentAreaControl : UserControl
	{
		#region Constructor
		public ContentAreaControl()
		{
			InitializeComponent();
		}
		#endregion

		#region Properties

		#region LinkColorOverride
		public static readonly DependencyProperty LinkColorOverrideProperty =
		DependencyProperty.Register("LinkColorOverride", typeof(Brush), typeof(ContentAreaControl), 
				new PropertyMetadata(null));

		public Brush LinkColorOverride
		{
			get => (Brush)GetValue(LinkColorOverrideProperty);
			set => SetValue(LinkColorOverrideProperty, value);
		}
		#endregion
		#endregion
	}
}
