/*
 * Multi-binding converter that turns a width and a height into the centre point of a rectangle
 * that size; for example, 200 and 100 give the point (100, 50).
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using NeverTranslateNS;

namespace Identity.Product.UI.Converters
{
    class RectangleCenterConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null array or any count other than two throws; the casts below also throw if
            // either value is not a boxed double.
            if (values == null || values.Length != 2)
            {
                throw new ArgumentException(NeverTranslateClass.NeverTranslate("Expected 2 double values (width then height)"));
            }

            var width = (double)values[0];
            var height = (double)values[1];
            return new Point(width / 2, height / 2);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
