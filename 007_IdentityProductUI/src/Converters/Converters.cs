/*
 * Two one-way WPF value converters that turn bound data into Visibility; ConvertBack throws in
 * both, so they suit only bindings that never write back.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using UI.ViewModel.LicensingUIViewStates;

namespace Identity.Product.UI.Converters
{
	#region TextToVisibilityConverter class
	public class TextToVisibilityConverter : IValueConverter
	{
		#region Convert
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Null, non-string values and empty strings all give Collapsed; any other text gives
			// Visible.
			return string.IsNullOrEmpty(value as string) ? Visibility.Collapsed : Visibility.Visible;
		}
		#endregion

		#region ConvertBack
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
	#endregion

	#region ViewStateToVisibilityConverter class
	public class ViewStateToVisibilityConverter : IValueConverter
	{
		#region Convert
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// In the designer the default of IsInDesignModeProperty reads true, so previews show
			// every state collapsed.
			if (null == value || null == parameter || (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue)
			{
				return Visibility.Collapsed;
			}
			ViewState viewStateValue = (ViewState)value;
			string parameterAsString = (string)parameter;
			// The parameter must be the name of a ViewState member; an unknown or misspelt name
			// makes Enum.Parse throw an ArgumentException.
			ViewState parameterAsViewState = (ViewState)Enum.Parse(typeof(ViewState), parameterAsString);
			// None never counts as a match, even against itself, so it always yields Collapsed.
			if (ViewState.None == viewStateValue || ViewState.None == parameterAsViewState)
			{
				return Visibility.Collapsed;
			}
			return (viewStateValue == parameterAsViewState) ? Visibility.Visible : Visibility.Collapsed;
		}
		#endregion

		#region ConvertBack
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}
		#endregion
	}
	#endregion
}
