/*
 * A one-way converter that chooses the data context for an output's options panel. It returns the
 * output's Options view model when one exists, otherwise the OutputViewModel itself. Any other
 * value, including null, gives null.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using WPFCommonViewModel.ViewModel;

namespace SnagitCommonDotNet.Outputs.Options
{
    [ValueConversion(typeof(OutputViewModel), typeof(ViewModelBase))]
    internal class OutputOptionsContextConverter : IValueConverter
    {
        public object Convert(
            object value, Type targetType,
            object parameter, CultureInfo culture)
        {            
            if (value is OutputViewModel item)
            {
                return item.Options != null ? item.Options : (ViewModelBase)item;
            }
            return null;
        }

        public object ConvertBack(
            object value, Type targetType,
            object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported; a two-way binding would throw here.
            throw new NotSupportedException();
        }
    }
}
