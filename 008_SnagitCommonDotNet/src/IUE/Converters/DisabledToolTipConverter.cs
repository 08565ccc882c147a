/*
 * Multi-value converter for a tooltip that should show only while something is disabled. It
 * expects exactly [enabled, toolTip], returns null while enabled is true and the tooltip text
 * otherwise. ConvertBack is unsupported.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SnagitCommonDotNet.IUE.Converters
{
    internal class DisabledToolTipConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                throw new ArgumentException("Expected 2 values: enabled, toolTip");
            }

            // Convert.ToBoolean(null) gives false, so a null enabled value shows the tooltip.
            var enabled = System.Convert.ToBoolean(values[0]);
            var tooltipString = System.Convert.ToString(values[1]);

            if (enabled)
            {
                return null;
            }

            return tooltipString;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
