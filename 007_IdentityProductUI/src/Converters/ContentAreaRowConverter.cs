/*
 * Maps a visibility flag and a content element to a grid row index, 0 or 1, as a WPF multi-binding
 * converter; conversion runs only one way.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using NeverTranslateNS;

namespace Identity.Product.UI.Converters
{
  internal class ContentAreaRowConverter : System.Windows.Data.IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // Values must arrive as flag first, content second; any other count throws.
      if (values.GetLength(0) != 2)
      {
        throw new ArgumentException(NeverTranslateClass.NeverTranslate("Expected two values were not met"));
      }

      bool limitedAccessControlIsVisible = false;
      // An unset flag, such as an unresolved binding source, counts as not visible instead of
      // failing the cast.
      if (values[0] != System.Windows.DependencyProperty.UnsetValue)
      {
        limitedAccessControlIsVisible = ((bool)values[0]);
      }

      int actionControlRow;
      var content = values[1];

      switch (content)
      {
        case Image _:
          actionControlRow = limitedAccessControlIsVisible ? 0 : 1;
          break;
        case UserControl _:
          actionControlRow = limitedAccessControlIsVisible ? 0 : 1;
          break;
        // Viewbox reverses the mapping: visible gives row 1, hidden row 0.
        case Viewbox _:
          actionControlRow = limitedAccessControlIsVisible ? 1 : 0;
          break;
        default:
          throw new ArgumentException(NeverTranslateClass.NeverTranslate("Unknown control being used"));
      }

      return actionControlRow;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
  }
}
