/*
 * Multi-value converter that scales a value inside [minimum, maximum] to a share of an actual
 * width. For example, value 25, minimum 0, maximum 100 and width 200 give 25/100*200 = 50.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SnagitCommonDotNet.IUE.Converters
{
    /// <summary>
    ///     This is useful for inverting progress bars.
    /// </summary>
    public class RangeToWidthConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter,
            CultureInfo culture)
        {
            if (values == null || values.Length != 4)
            {
                throw new ArgumentException("Expected 4 values: value, minimum, maximum, and actual width.");
            }

            var value = System.Convert.ToDouble(values[0]);
            var min = System.Convert.ToDouble(values[1]);
            var max = System.Convert.ToDouble(values[2]);
            var actualWidth = System.Convert.ToDouble(values[3]);

            var range = max - min;

            // The math is in doubles, so maximum equal to minimum yields NaN or Infinity instead
            // of throwing. Values outside the range give a negative width or one wider than
            // actualWidth.
            var newWidth = (value - min) / range * actualWidth;

            return newWidth;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
            CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
